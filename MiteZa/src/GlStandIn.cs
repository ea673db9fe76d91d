/// <summary>
/// Stand-in for the OpenGL renderer. OpenTK 2.0.0 is served without its GLControl, so the view has no GL
/// context (GlViewport is a plain control) and GlWrapper's calls would reach unloaded entry points. This
/// renderer draws nothing: it hands out object names, reports shaders compiled and framebuffers complete,
/// so the view's own code (camera, picking, overlays, selection) runs.
/// </summary>
internal sealed class GlStandIn : GlApi
{
    /// <summary>
    /// One counter serves every object kind, so names are unique across kinds, start at 1 and are
    /// never reused. 0, which GL treats as no object, is never handed out.
    /// </summary>
    private int lastName;

    /// <summary>
    /// Logging calls record nothing, and FlushLog writes no file.
    /// </summary>
    public void EnableLogging()
    {
    }

    public void DisableLogging()
    {
    }

    public void ClearLog()
    {
    }

    public void FlushLog()
    {
    }

    public void Log(string caption)
    {
    }

    public void GlBlendFunc(BlendFactor source, BlendFactor destination)
    {
    }

    public void GlBlendFuncSeparate(BlendFactor sourceRgb, BlendFactor destinationRgb, BlendFactor sourceAlpha, BlendFactor destinationAlpha)
    {
    }

    public void GlBlendEquation(BlendEquationMode mode)
    {
    }

    public void GlActiveTexture(int unit)
    {
    }

    public void GlBindTexture(TextureTarget target, int texture)
    {
    }

    public void GlBindRenderbuffer(RenderbufferTarget target, int renderbuffer)
    {
    }

    public void GlBindFramebuffer(FramebufferTarget target, int framebuffer)
    {
    }

    public void GlBindBuffer(BufferTarget target, int buffer)
    {
    }

    public void GlBindVertexArray(int vertexArray)
    {
    }

    public void GlBindAttribLocation(int program, int index, string name)
    {
    }

    public void GlViewport(int x, int y, int width, int height)
    {
    }

    public void GlLinkProgram(int programId)
    {
    }

    public void GlUseProgram(int programId)
    {
    }

    public void GlAttachShader(int programId, int shaderId)
    {
    }

    public void GlLineWidth(float lineWidth)
    {
    }

    /// <summary>
    /// Always complete, so any completeness check passes.
    /// </summary>
    public FramebufferErrorCode GlCheckFramebufferStatus(FramebufferTarget target)
    {
        return FramebufferErrorCode.FramebufferComplete;
    }

    public void GlClear(ClearBufferMask mask)
    {
    }

    public void GlClearColor(int red, int green, int blue, int alpha)
    {
    }

    public void GlClearColor(float red, float green, float blue, float alpha)
    {
    }

    public void GlClearDepth(float value)
    {
    }

    public void GlClearStencil(int value)
    {
    }

    public void GlColorMask(bool red, bool green, bool blue, bool alpha)
    {
    }

    public void GlCompileShader(int shader)
    {
    }

    public int GlCreateProgram()
    {
        return ++lastName;
    }

    public int GlCreateShader(ShaderType type)
    {
        return ++lastName;
    }

    public void GlCullFace(CullFaceMode mode)
    {
    }

    public void GlDeleteBuffer(int buffer)
    {
    }

    public void GlDeleteFramebuffer(int framebuffer)
    {
    }

    public void GlDeleteProgram(int program)
    {
    }

    public void GlDeleteRenderbuffer(int renderbuffer)
    {
    }

    public void GlDeleteShader(int shader)
    {
    }

    public void GlDeleteTexture(int texture)
    {
    }

    public void GlDeleteVertexArray(int vertexArray)
    {
    }

    public void GlDepthMask(bool enabled)
    {
    }

    public void GlDepthFunc(DepthFunction function)
    {
    }

    public void GlDetachShader(int program, int shader)
    {
    }

    public void GlDisable(EnableCap capability)
    {
    }

    public void GlEnable(EnableCap capability)
    {
    }

    public void GlDrawArrays(PrimitiveType mode, int first, int count)
    {
    }

    public void GlDrawArraysInstanced(PrimitiveType mode, int first, int count, int instanceCount)
    {
    }

    public void GlDrawElements(PrimitiveType mode, int count, int offset)
    {
    }

    public void GlEnableVertexAttribArray(int index)
    {
    }

    public void GlFramebufferRenderbuffer(FramebufferTarget target, FramebufferAttachment attachment, RenderbufferTarget renderbufferTarget, int renderbuffer)
    {
    }

    public void GlFrontFace(FrontFaceDirection direction)
    {
    }

    public int GlGenBuffer()
    {
        return ++lastName;
    }

    public void GlGenerateMipmap(GenerateMipmapTarget target)
    {
    }

    /// <summary>
    /// count is ignored; one name is written whatever count asks for.
    /// </summary>
    public void GlGenFramebuffers(int count, out int framebuffer)
    {
        framebuffer = ++lastName;
    }

    public void GlGenRenderbuffers(int count, out int renderbuffer)
    {
        renderbuffer = ++lastName;
    }

    public int GlGenTexture()
    {
        return ++lastName;
    }

    public void GlGenVertexArrays(int count, out int vertexArray)
    {
        vertexArray = ++lastName;
    }

    /// <summary>
    /// GL uses -1 for a missing attribute or uniform. Here every lookup returns location 0, so
    /// nothing reads as missing.
    /// </summary>
    public int GlGetAttribLocation(int program, string name)
    {
        return default;
    }

    /// <summary>
    /// Never reports an error, so error checks after each call always pass.
    /// </summary>
    public ErrorCode GlGetError()
    {
        return ErrorCode.NoError;
    }

    /// <summary>
    /// The action is never stored or called.
    /// </summary>
    public void EnableDebugOutput(Action<string> action)
    {
    }

    public int GlGetInteger(GetPName parameter)
    {
        // The renderer it stands in for is OpenGL 3.3, the least the view accepts.
        if (parameter == GetPName.MajorVersion || parameter == GetPName.MinorVersion)
            return 3;
        // Size limits read as 16384, so targets up to 16384 pixels a side, such as 4096 by 4096,
        // fit. Every other parameter reads 0.
        return parameter == GetPName.MaxRenderbufferSize || parameter == GetPName.MaxViewportDims ? 16384 : 0;
    }

    /// <summary>
    /// values must hold at least two elements for MaxViewportDims. For any other parameter the
    /// array is left unchanged.
    /// </summary>
    public void GlGetIntegers(GetPName parameter, int[] values)
    {
        if (parameter == GetPName.MaxViewportDims)
        {
            values[0] = 16384;
            values[1] = 16384;
        }
    }

    public string GlGetProgramInfoLog(int program)
    {
        return string.Empty;
    }

    public void GlGetShader(int shader, ShaderParameter parameter, out int value)
    {
        // CompileStatus 1 means compiled. Every other shader parameter, such as the info log
        // length, reads 0.
        value = parameter == ShaderParameter.CompileStatus ? 1 : 0;
    }

    public string GlGetShaderInfoLog(int shader)
    {
        return string.Empty;
    }

    /// <summary>
    /// Empty rather than null for every name.
    /// </summary>
    public string GlGetString(StringName name)
    {
        return string.Empty;
    }

    public int GlGetUniformLocation(int program, string name)
    {
        return default;
    }

    public void GlPixelStore(PixelStoreParameter parameter, int value)
    {
    }

    public void GlPointSize(float size)
    {
    }

    public void GlPolygonMode(MaterialFace face, PolygonMode mode)
    {
    }

    public void GlPolygonOffset(float factor, float units)
    {
    }

    public void GlScissor(int x, int y, int width, int height)
    {
    }

    public void GlReadBuffer(ReadBufferMode buffer)
    {
    }

    public void GlDrawBuffer(DrawBufferMode buffer)
    {
    }

    /// <summary>
    /// Memory at pixels is never written.
    /// </summary>
    public void GlReadPixelsPointer(int x, int y, int width, int height, PixelFormat format, PixelType type, nint pixels)
    {
    }

    public void GlRenderbufferStorage(RenderbufferTarget target, RenderbufferStorage format, int width, int height)
    {
    }

    public void GlRenderbufferStorageMultisample(RenderbufferTarget target, int samples, RenderbufferStorage format, int width, int height)
    {
    }

    public void GlShaderSource(int shader, string source)
    {
    }

    public void GlStencilFunc(StencilFunction function, int reference, uint mask)
    {
    }

    public void GlStencilFuncSeparate(StencilFace face, StencilFunction function, int reference, uint mask)
    {
    }

    public void GlStencilMask(uint mask)
    {
    }

    public void GlStencilOp(StencilOp stencilFail, StencilOp depthFail, StencilOp depthPass)
    {
    }

    public void GlTexParameter(TextureTarget target, TextureParameterName parameter, int value)
    {
    }

    public void GlUniform1Int(int location, int value)
    {
    }

    public void GlUniform1Float(int location, float value)
    {
    }

    public void GlUniform3(int location, float x, float y, float z)
    {
    }

    public void GlUniform4(int location, float x, float y, float z, float w)
    {
    }

    public void GlUniformMatrix4(int location, bool transpose, float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24, float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
    {
    }

    public void GlUniformMatrix3(int location, bool transpose, float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33)
    {
    }

    public void GlVertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset)
    {
    }

    public void GlVertexAttribDivisor(int index, int divisor)
    {
    }

    /// <summary>
    /// Query ids are always 0 and take no name from the counter.
    /// </summary>
    public int StartQuery()
    {
        return default;
    }

    /// <summary>
    /// Reports 0 ms immediately; nothing waits.
    /// </summary>
    public float StopQueryMs(int query)
    {
        return default;
    }

    public void GlBufferData<T2>(BufferTarget target, nint dataSize, T2[] data, BufferUsageHint usage) where T2 : struct
    {
    }

    public void GlBufferSubData<T2>(BufferTarget target, nint offset, nint dataSize, T2[] data) where T2 : struct
    {
    }

    /// <summary>
    /// The array is left as passed, so a read returns its prior contents, such as all zeros for a
    /// fresh array.
    /// </summary>
    public void GlReadPixels<T>(int x, int y, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct
    {
    }

    public void GlTexImage2D<T>(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct
    {
    }

    public void GlTexImage3D<T>(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int depth, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct
    {
    }
}
