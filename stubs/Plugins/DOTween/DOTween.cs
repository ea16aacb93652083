// Stand-in for the DOTween plug-in: its namespace only, which the code imports and does not call.
namespace DG.Tweening
{
}
