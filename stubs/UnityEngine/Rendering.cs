// Stands in for Unity's 3D renderer: Camera, RenderTexture, MeshRenderer and Material.
// Nothing is drawn: Camera.Render leaves its target blank, a Material only keeps the textures it is given.
using System.Collections.Generic;

namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public RenderTexture(int _width, int _height, int _depth)
        {
            width = _width;
            height = _height;
        }
    }

    public class Camera : Behaviour
    {
        public RenderTexture targetTexture;

        public void Render()
        {
        }
    }

    public class Material
    {
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public void SetTexture(string _name, Texture _texture)
        {
            textures[_name] = _texture;
        }

        public Texture GetTexture(string _name)
        {
            Texture texture;
            textures.TryGetValue(_name, out texture);
            return texture;
        }
    }

    /// <summary>Each renderer gets its own material on first use, as Unity's materials getter does.</summary>
    public class MeshRenderer : Component
    {
        Material[] own;

        public Material[] materials
        {
            get
            {
                if (own == null)
                    own = new[] { new Material() };
                return own;
            }
        }
    }
}
