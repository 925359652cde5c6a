// Stand-in for the DOTween library's namespace, which two game files import and nothing of it is called.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
