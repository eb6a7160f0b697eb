/*
 * Contract to load a texture for an atlas page from a path, and to unload a texture object.
 */
namespace Spine
{
    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }
}
