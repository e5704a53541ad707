/*
 * Island view controller contract: refresh, animate one level view, and expose its island and key.
 */
namespace Com.Drasara.Match3.Controller.Map
{
    public interface IIslandViewController
    {
        void UpdateView();
        void AnimateLevelViewWithId(int levelId);
        int IslandKey { get; }
        Island Island { get; set; }
    }
}
