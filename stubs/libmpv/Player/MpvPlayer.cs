// Stand-in for libmpv's MpvPlayer: the player created by the program (no native mpv library is loaded).
using libmpv.Player.Keepopen;

namespace libmpv.Player
{
    public class MpvPlayer : MpvPlayerBase
    {
        public MpvPlayer(string libMpvPath)
        {
        }

        // The stand-in always plays at once, without looping, and pauses at the end: what the program sets here.
        public bool Loop { set { } }
        public bool AutoPlay { set { } }
        public KeepOpen KeepOpen { set { } }
    }
}
