// Stand-in: DG.Tweening and SmoothMoves are imported by some scripts and nothing of them is used;
// each namespace only has to exist.
namespace DG.Tweening { internal class Unused { } }
namespace SmoothMoves { internal class Unused { } }
