namespace RevitGL
{
    /// <summary>
    /// What the importer records per material id: the real-world size of its diffuse texture in
    /// metres, which turns face coordinates into texture coordinates.
    /// </summary>
    public class MaterialProperties
    {
        public MaterialProperties(int materialId)
        {
            _diffuseTextureWorldScaleX = 0.5f;
            _diffuseTextureWorldScaleY = 0.5f;
        }

        public void setDiffuseTextureWorldScale(float scaleX, float scaleY)
        {
            _diffuseTextureWorldScaleX = scaleX;
            _diffuseTextureWorldScaleY = scaleY;
        }

        public float _diffuseTextureWorldScaleX;
        public float _diffuseTextureWorldScaleY;
    }
}
