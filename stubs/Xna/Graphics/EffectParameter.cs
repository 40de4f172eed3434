// Stand-in for XNA 3.1: EffectParameter, a shader parameter that keeps the value set.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A shader parameter: GetValue* return the last value set (default when none or another type).</summary>
    public sealed class EffectParameter
    {
        private object value;

        /// <summary>A blank parameter counts one element; otherwise it has none.</summary>
        internal EffectParameter(string name, bool blank)
        {
            Name = name;
            Elements = new EffectParameterCollection(false);
            if (blank)
                Elements.Add(new EffectParameter(name, false));
        }

        public string Name { get; private set; }
        public EffectParameterCollection Elements { get; private set; }

        public void SetValue(bool value) { this.value = value; }
        public void SetValue(int value) { this.value = value; }
        public void SetValue(float value) { this.value = value; }
        /// <summary>
        /// Array values are stored as copies, but this stub lacks XNA's GetValue*Array getters, so
        /// a stored array cannot be read back.
        /// </summary>
        public void SetValue(float[] value) { this.value = value.Clone(); }
        public void SetValue(Vector2 value) { this.value = value; }
        public void SetValue(Vector2[] value) { this.value = value.Clone(); }
        public void SetValue(Vector3 value) { this.value = value; }
        public void SetValue(Vector4 value) { this.value = value; }
        public void SetValue(Vector4[] value) { this.value = value.Clone(); }
        public void SetValue(Matrix value) { this.value = value; }
        public void SetValue(Matrix[] value) { this.value = value.Clone(); }
        public void SetValue(Texture value) { this.value = value; }

        public bool GetValueBoolean() { return Get<bool>(); }
        public int GetValueInt32() { return Get<int>(); }
        public float GetValueSingle() { return Get<float>(); }
        public Vector2 GetValueVector2() { return Get<Vector2>(); }
        public Vector3 GetValueVector3() { return Get<Vector3>(); }
        public Vector4 GetValueVector4() { return Get<Vector4>(); }
        public Texture2D GetValueTexture2D() { return value as Texture2D; }

        private T Get<T>() { return value is T ? (T)value : default(T); }
    }
}
