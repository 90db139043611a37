// Stand-in for libmpv's MpvPlayer: the player created by the program (no native mpv library is loaded).
using libmpv.Player.Keepopen;

namespace libmpv.Player
{
    public class MpvPlayer : MpvPlayerBase
    {
        public MpvPlayer(string libMpvPath)
        {
        }

        public bool Loop { get => loop; set => loop = value; }
        public bool AutoPlay { get => autoPlay; set => autoPlay = value; }
        public KeepOpen KeepOpen { get => keepOpen; set => keepOpen = value; }
    }
}
