/*
 * Stand-in for Unity's UnityEngine.UI.MaskableGraphic: the Graphic that masks can clip, base of
 * Text and Image as in Unity. Nothing is drawn, so it adds nothing of its own.
 */
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
