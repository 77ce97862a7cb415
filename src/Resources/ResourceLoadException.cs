/*
 * Wraps a lower-level failure with a message, keeping it as the inner exception.
 */
namespace TerrainRaider.Resources;

public sealed class ResourceLoadException : Exception
{
    public ResourceLoadException(string message, Exception inner) : base(message, inner)
    {
    }
}
