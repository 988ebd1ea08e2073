/*
 * Holds one shared tag string constant, system:unfiled.
 */
namespace DeliciousAPI
{
    public class PostConstants
    {
        public const string __NO_TAG = "system:unfiled";
    }
}
