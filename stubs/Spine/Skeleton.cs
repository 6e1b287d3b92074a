// Stand-in for the Spine runtime's Skeleton (outside animation library, not available here): the pose settings the game changes.
namespace Spine
{
    public class Skeleton
    {
        public bool FlipX { get; set; }

        /// <summary>
        /// The alpha the whole skeleton is tinted with.
        /// </summary>
        public float A { get; set; } = 1f;
    }
}
