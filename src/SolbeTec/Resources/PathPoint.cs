/*
 * An x, y position with a speed, all floats, stored as passed to the constructor.
 */
namespace SolbeTec.Resources
{
    public struct PathPoint
    {
        public float x;
        public float y;
        public float speed;

        public PathPoint(float x, float y, float speed)
        {
            this.x = x;
            this.y = y;
            this.speed = speed;
        }
    }
}
