namespace BelvoTix
{
    public static class MathUtils
    {
        /// <summary>
        /// A random int from min to max, both included.
        /// </summary>
        public static int GetRandomNumber(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }
    }
}
