/*
 * Carries one settable Location string; nothing here checks, trims or defaults it.
 */
namespace belreren.Config
{
    public class ConfigItem
    {
        public ConfigItem()
        {
        }

        public string Location { get; set; }
    }
}
