/*
 * Draws a bitmap as a texture on a plane placed by a transform, inside a mesh that holds no
 * vertices or triangles of its own. Drawing binds the texture, has the viewport's plane renderer
 * draw with the stored transform, then unbinds. Writing and reading stay symmetric: base
 * properties first unless the registry skips them, then the depth step with zero properties.
 */
using SkiaSharp;

[FileType(MiteZa.io.FTypes.FGeometryTexture)]
internal sealed class GeometryTextureFill : FoldableMesh, IPersistable
{
	private BaseGlTexture texture;

	public short PropertyCount => 0;

	public GeometryTextureFill(SKBitmap bitmap, Matrix42 transform)
		: base(SKColors.Black)
	{
		// Empty geometry, so only the texture and transform affect what is shown.
		SetVertices(new Vector32[0]);
		SetTriangles(new Triangle[0]);
		texture = new BaseGlTexture(bitmap, StringPool.GetString(313721914));
		this.transform = transform;
	}

	public void WriteData(DataWriter writer)
	{
		if (!TypeRegistry.SkipBaseData)
		{
			base.WriteProperties(writer);
		}
		TypeRegistry.ApplyDepth(writer, PropertyCount);
	}

	public void Prepare(ISettingsReader reader)
	{
		if (!TypeRegistry.SkipBaseData)
		{
			base.ReadProperties(reader);
		}
		TypeRegistry.LoadDepth(reader);
	}

	public override void ResetState()
	{
	}

	public override void Draw(BoundingBox3 bounds = null, ImageFilter? filter = null, BaseGlTexture overrideTexture = null)
	{
		if (texture != null)
		{
			// Binding must come before the plane draw and unbinding after, or the plane would
			// sample whatever texture is bound.
			texture.Bind(true);
			AppBootstrap.GetMainForm().Viewport.planeRenderer.Draw(transform);
			texture.Unbind();
		}
	}

	public void Dispose()
	{
		texture?.Apply();
	}
}
