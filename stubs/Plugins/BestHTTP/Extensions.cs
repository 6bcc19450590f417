// Stand-in for BestHTTP's string extensions (BestHTTP.Extensions): the conversion the game calls.
namespace BestHTTP.Extensions
{
    public static class Extensions
    {
        /// <summary>The text as an int, or defaultValue when it is not one.</summary>
        public static int ToInt32(this string str, int defaultValue = 0)
        {
            int value;
            return int.TryParse(str, out value) ? value : defaultValue;
        }
    }
}
