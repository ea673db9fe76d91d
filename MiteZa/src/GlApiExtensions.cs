/// <summary>
/// Further names under which callers reach GlApi calls; each hands on to the declared call.
/// </summary>
internal static class GlApiExtensions
{
    public static void BindVertexBuffer(this GlApi gl, int vertexArray) => gl.GlBindVertexArray(vertexArray);

    public static void BindBuffer(this GlApi gl, int vertexArray) => gl.GlBindVertexArray(vertexArray);

    public static void TexParameter(this GlApi gl, TextureTarget target, TextureParameterName parameter, int value) => gl.GlTexParameter(target, parameter, value);

    public static void Enable(this GlApi gl, EnableCap capability) => gl.GlEnable(capability);

    public static void Disable(this GlApi gl, EnableCap capability) => gl.GlDisable(capability);

    /// <summary>
    /// Line drawing turns face culling off, because the wide-line triangles face either way.
    /// </summary>
    public static void SetCapability(this GlApi gl, EnableCap capability) => gl.GlDisable(capability);

    public static void BindTexture(this GlApi gl, TextureTarget target, int texture) => gl.GlBindTexture(target, texture);

    public static void SetLineWidth(this GlApi gl, float lineWidth) => gl.GlLineWidth(lineWidth);

    public static void DrawArrays(this GlApi gl, PrimitiveType mode, int first, int count) => gl.GlDrawArrays(mode, first, count);

    public static void ReadPixels<T>(this GlApi gl, int x, int y, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct => gl.GlReadPixels(x, y, width, height, format, type, pixels);

    public static void BindRenderbuffer(this GlApi gl, RenderbufferTarget target, int renderbuffer) => gl.GlBindRenderbuffer(target, renderbuffer);
}
