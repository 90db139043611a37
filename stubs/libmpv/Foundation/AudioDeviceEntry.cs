// Stand-in for libmpv's audio device entry (one element of mpv's audio-device-list).
namespace libmpv.Foundation
{
    public class AudioDeviceEntry
    {
        public string name;
        public string description;

        public AudioDeviceEntry(string name, string description)
        {
            this.name = name;
            this.description = description;
        }
    }
}
