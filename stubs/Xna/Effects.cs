// Stand-in for XNA Game Studio 3.1 (Windows/DirectX/Xbox Live, not available here), written only
// from how the game calls it. Effects keep their parameters' values; models and vertex data draw nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum VertexElementFormat { Single, Vector3, Color }
    public enum VertexElementMethod { Default }
    public enum VertexElementUsage { Position, Normal, Color, TextureCoordinate }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat,
            VertexElementMethod elementMethod, VertexElementUsage elementUsage, byte usageIndex) { }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) { }
    }

    public class VertexBuffer { internal VertexBuffer() { } }
    public class IndexBuffer { internal IndexBuffer() { } }

    public class EffectParameter
    {
        internal EffectParameter(string name, object value = null) { Name = name; Value = value; }
        public string Name { get; }
        internal object Value { get; private set; }
        public void SetValue(bool value) { Value = value; }
        public void SetValue(float value) { Value = value; }
        public void SetValue(Vector2 value) { Value = value; }
        public void SetValue(Vector3 value) { Value = value; }
        public void SetValue(Vector4 value) { Value = value; }
        public void SetValue(Matrix value) { Value = value; }
        public void SetValue(Texture value) { Value = value; }
    }

    public sealed class EffectParameterCollection : ReadOnlyCollection<EffectParameter>
    {
        internal EffectParameterCollection(IList<EffectParameter> list) : base(list) { }
        /// <summary>Null for an unknown name.</summary>
        public EffectParameter this[string name] { get { return this.FirstOrDefault(p => p.Name == name); } }
    }

    public sealed class EffectPass
    {
        internal EffectPass() { }
        public void Begin() { }
        public void End() { }
    }

    public sealed class EffectTechnique
    {
        internal EffectTechnique(IList<EffectPass> passes) { Passes = new ReadOnlyCollection<EffectPass>(passes); }
        public ReadOnlyCollection<EffectPass> Passes { get; }
    }

    public class Effect
    {
        internal Effect(IList<EffectParameter> parameters, IList<EffectTechnique> techniques)
        {
            Parameters = new EffectParameterCollection(parameters);
            Techniques = new ReadOnlyCollection<EffectTechnique>(techniques);
            CurrentTechnique = Techniques.FirstOrDefault();
        }

        public EffectParameterCollection Parameters { get; }
        internal ReadOnlyCollection<EffectTechnique> Techniques { get; }
        public EffectTechnique CurrentTechnique { get; set; }
        /// <summary>A copy whose parameters start with this effect's values.</summary>
        public Effect Clone(GraphicsDevice device)
        {
            return new Effect(Parameters.Select(p => new EffectParameter(p.Name, p.Value)).ToList(), Techniques);
        }
        /// <summary>
        /// Begin, CommitChanges and End change no device state here, while in XNA they apply the
        /// effect's parameters for drawing.
        /// </summary>
        public void Begin() { }
        public void Begin(SaveStateMode saveStateMode) { }
        public void CommitChanges() { }
        public void End() { }
    }

    public class BasicEffect : Effect
    {
        internal BasicEffect()
            : base(new EffectParameter[0], new[] { new EffectTechnique(new[] { new EffectPass() }) }) { }

        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public Vector3 DiffuseColor { get; set; } = Vector3.One;
        public Texture2D Texture { get; set; }
        public bool TextureEnabled { get; set; }
        public bool PreferPerPixelLighting { get; set; }
        public void EnableDefaultLighting() { }
    }

    public sealed class ModelMeshPart
    {
        internal ModelMeshPart() { }
        public VertexDeclaration VertexDeclaration { get; } = new VertexDeclaration(null, new VertexElement[0]);
        /// <summary>
        /// Every offset and count is a fixed zero, unlike XNA, where they describe where the part's
        /// vertices and indices lie in the mesh buffers.
        /// </summary>
        public int StreamOffset { get { return 0; } }
        public int VertexStride { get { return 0; } }
        public int BaseVertex { get { return 0; } }
        public int NumVertices { get { return 0; } }
        public int StartIndex { get { return 0; } }
        public int PrimitiveCount { get { return 0; } }
    }

    public sealed class ModelMesh
    {
        internal ModelMesh()
        {
            Effects = new ReadOnlyCollection<Effect>(new Effect[] { new BasicEffect() });
            MeshParts = new ReadOnlyCollection<ModelMeshPart>(new[] { new ModelMeshPart() });
        }
        public ReadOnlyCollection<Effect> Effects { get; }
        public ReadOnlyCollection<ModelMeshPart> MeshParts { get; }
        public VertexBuffer VertexBuffer { get; } = new VertexBuffer();
        public IndexBuffer IndexBuffer { get; } = new IndexBuffer();
        /// <summary>
        /// Draws nothing, whereas XNA's ModelMesh.Draw renders each part with its effect.
        /// </summary>
        public void Draw() { }
    }

    /// <summary>Every model is one mesh with one BasicEffect and one part.</summary>
    public class Model
    {
        internal Model()
        {
            Meshes = new ReadOnlyCollection<ModelMesh>(new[] { new ModelMesh() });
        }
        public ReadOnlyCollection<ModelMesh> Meshes { get; }
    }
}
