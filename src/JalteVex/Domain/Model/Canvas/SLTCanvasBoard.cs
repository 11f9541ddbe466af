namespace JalteVex.Domain.Model.Canvas
{
    /// <summary>
    /// A free-placement board; the game uses matrix boards only, so none are built.
    /// </summary>
    public class SLTCanvasBoard
    {
    }
}
