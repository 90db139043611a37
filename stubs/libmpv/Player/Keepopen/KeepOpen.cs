// Stand-in for libmpv's KeepOpen option (mpv's keep-open: what happens at the end of a file).
namespace libmpv.Player.Keepopen
{
    public enum KeepOpen
    {
        No,
        Yes
    }
}
