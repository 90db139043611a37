/*
 * Account kinds; M3U is the only member, so its value is 0.
 */
namespace belreren.Classes
{
    public enum AccType
    {
        M3U
    }
}
