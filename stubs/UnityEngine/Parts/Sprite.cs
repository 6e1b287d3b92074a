// Stand-in for the engine's Sprite (engine not available here): a rectangle of a texture and its pixels per unit (the pivot is not kept: nothing is drawn).
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        // Blank sprites (placeholder art) are made by the stand-in itself.
        internal Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite pSprite = new Sprite();
            pSprite.texture = texture;
            pSprite.rect = rect;
            pSprite.pixelsPerUnit = pixelsPerUnit;
            return pSprite;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }
    }
}
