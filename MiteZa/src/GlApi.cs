/*
 * Interface mirroring OpenGL entry points, with typed enums for targets and modes and int handles
 * for buffers, textures, shaders, programs, renderbuffers and framebuffers. Besides the GL calls
 * it adds control over a call log, a debug-output hook and a pair of timing-query methods. Object
 * use follows the usual OpenGL order: generate or create, bind, fill, draw with it, then delete.
 */
using System;

internal interface GlApi
{
    void EnableLogging();

    void DisableLogging();

    void ClearLog();

    void FlushLog();

    void Log(string caption);

    /// <summary>
    /// Blend factors only affect drawing while blending is switched on through GlEnable.
    /// </summary>
    void GlBlendFunc(BlendFactor source, BlendFactor destination);

    void GlBlendFuncSeparate(BlendFactor sourceRgb, BlendFactor destinationRgb, BlendFactor sourceAlpha, BlendFactor destinationAlpha);

    void GlBlendEquation(BlendEquationMode mode);

    /// <summary>
    /// Picks the texture unit that a following GlBindTexture applies to, so it must come before the
    /// bind.
    /// </summary>
    void GlActiveTexture(int unit);

    void GlBindTexture(TextureTarget target, int texture);

    void GlBindRenderbuffer(RenderbufferTarget target, int renderbuffer);

    void GlBindFramebuffer(FramebufferTarget target, int framebuffer);

    void GlBindBuffer(BufferTarget target, int buffer);

    void GlBindVertexArray(int vertexArray);

    /// <summary>
    /// Takes effect only at the next GlLinkProgram, so it must be called before linking.
    /// </summary>
    void GlBindAttribLocation(int program, int index, string name);

    void GlViewport(int x, int y, int width, int height);

    /// <summary>
    /// Links the shaders attached so far; if linking fails, GlGetProgramInfoLog gives the reason.
    /// </summary>
    void GlLinkProgram(int programId);

    void GlUseProgram(int programId);

    void GlAttachShader(int programId, int shaderId);

    void GlLineWidth(float lineWidth);

    /// <summary>
    /// Acts on the buffer currently bound to target, so GlBindBuffer must come first; the nint size
    /// allows values beyond int range.
    /// </summary>
    void GlBufferData<T2>(BufferTarget target, nint dataSize, T2[] data, BufferUsageHint usage) where T2 : struct;

    /// <summary>
    /// Overwrites part of storage that already exists; offset plus dataSize has to stay inside the
    /// size allocated by GlBufferData.
    /// </summary>
    void GlBufferSubData<T2>(BufferTarget target, nint offset, nint dataSize, T2[] data) where T2 : struct;

    FramebufferErrorCode GlCheckFramebufferStatus(FramebufferTarget target);

    /// <summary>
    /// Uses the clear values set earlier by GlClearColor, GlClearDepth and GlClearStencil, and
    /// honours the colour, depth and stencil write masks.
    /// </summary>
    void GlClear(ClearBufferMask mask);

    /// <summary>
    /// The int and float overloads are picked from the argument types: GlClearColor(0, 0, 0, 1)
    /// calls this int version, while 0f literals select the float version.
    /// </summary>
    void GlClearColor(int red, int green, int blue, int alpha);

    void GlClearColor(float red, float green, float blue, float alpha);

    void GlClearDepth(float value);

    void GlClearStencil(int value);

    void GlColorMask(bool red, bool green, bool blue, bool alpha);

    /// <summary>
    /// Compile after GlShaderSource; check the result with GlGetShader and read any errors with
    /// GlGetShaderInfoLog.
    /// </summary>
    void GlCompileShader(int shader);

    int GlCreateProgram();

    int GlCreateShader(ShaderType type);

    void GlCullFace(CullFaceMode mode);

    void GlDeleteBuffer(int buffer);

    void GlDeleteFramebuffer(int framebuffer);

    void GlDeleteProgram(int program);

    void GlDeleteRenderbuffer(int renderbuffer);

    void GlDeleteShader(int shader);

    void GlDeleteTexture(int texture);

    void GlDeleteVertexArray(int vertexArray);

    /// <summary>
    /// With depth writes turned off, GlClear also leaves the depth buffer unchanged.
    /// </summary>
    void GlDepthMask(bool enabled);

    void GlDepthFunc(DepthFunction function);

    void GlDetachShader(int program, int shader);

    void GlDisable(EnableCap capability);

    void GlEnable(EnableCap capability);

    void GlDrawArrays(PrimitiveType mode, int first, int count);

    void GlDrawArraysInstanced(PrimitiveType mode, int first, int count, int instanceCount);

    void GlDrawElements(PrimitiveType mode, int count, int offset);

    /// <summary>
    /// Draw calls read a vertex attribute only after it is enabled here and described with
    /// GlVertexAttribPointer.
    /// </summary>
    void GlEnableVertexAttribArray(int index);

    void GlFramebufferRenderbuffer(FramebufferTarget target, FramebufferAttachment attachment, RenderbufferTarget renderbufferTarget, int renderbuffer);

    void GlFrontFace(FrontFaceDirection direction);

    int GlGenBuffer();

    void GlGenerateMipmap(GenerateMipmapTarget target);

    void GlGenFramebuffers(int count, out int framebuffer);

    void GlGenRenderbuffers(int count, out int renderbuffer);

    int GlGenTexture();

    void GlGenVertexArrays(int count, out int vertexArray);

    /// <summary>
    /// Returns -1 when the name is not an active attribute of the linked program.
    /// </summary>
    int GlGetAttribLocation(int program, string name);

    /// <summary>
    /// Returns one recorded error and clears it; calling repeatedly until no error comes back
    /// drains all pending errors.
    /// </summary>
    ErrorCode GlGetError();

    void EnableDebugOutput(Action<string> action);

    int GlGetInteger(GetPName parameter);

    /// <summary>
    /// The values array must be large enough for every integer the queried parameter returns.
    /// </summary>
    void GlGetIntegers(GetPName parameter, int[] values);

    string GlGetProgramInfoLog(int program);

    void GlGetShader(int shader, ShaderParameter parameter, out int value);

    string GlGetShaderInfoLog(int shader);

    string GlGetString(StringName name);

    /// <summary>
    /// Returns -1 for a name that is not an active uniform; OpenGL ignores uniform calls made with
    /// location -1.
    /// </summary>
    int GlGetUniformLocation(int program, string name);

    void GlPixelStore(PixelStoreParameter parameter, int value);

    void GlPointSize(float size);

    void GlPolygonMode(MaterialFace face, PolygonMode mode);

    void GlPolygonOffset(float factor, float units);

    void GlScissor(int x, int y, int width, int height);

    void GlReadBuffer(ReadBufferMode buffer);

    void GlDrawBuffer(DrawBufferMode buffer);

    /// <summary>
    /// The pixels array must hold the whole region: for example, 4 by 4 RGBA unsigned bytes needs 4
    /// × 4 × 4 = 64 byte elements.
    /// </summary>
    void GlReadPixels<T>(int x, int y, int width, int height, PixelFormat format, PixelType type, T[] pixels) where T : struct;

    /// <summary>
    /// Writes into the memory behind the pointer, so that memory must be large enough for the
    /// region; while a pixel pack buffer is bound, the pointer is read as an offset into it.
    /// </summary>
    void GlReadPixelsPointer(int x, int y, int width, int height, PixelFormat format, PixelType type, nint pixels);

    void GlRenderbufferStorage(RenderbufferTarget target, RenderbufferStorage format, int width, int height);

    void GlRenderbufferStorageMultisample(RenderbufferTarget target, int samples, RenderbufferStorage format, int width, int height);

    void GlShaderSource(int shader, string source);

    /// <summary>
    /// The test compares reference AND mask with the stored stencil value AND mask, using the given
    /// function.
    /// </summary>
    void GlStencilFunc(StencilFunction function, int reference, uint mask);

    void GlStencilFuncSeparate(StencilFace face, StencilFunction function, int reference, uint mask);

    void GlStencilMask(uint mask);

    void GlStencilOp(StencilOp stencilFail, StencilOp depthFail, StencilOp depthPass);

    /// <summary>
    /// Uploads to the texture bound to target; the pixels array must cover width × height in the
    /// given format and type.
    /// </summary>
    void GlTexImage2D<T>(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct;

    void GlTexImage3D<T>(TextureTarget target, int level, PixelInternalFormat internalFormat, int width, int height, int depth, int border, PixelFormat format, PixelType type, T[] pixels) where T : struct;

    /// <summary>
    /// Applies to whichever texture is currently bound to target.
    /// </summary>
    void GlTexParameter(TextureTarget target, TextureParameterName parameter, int value);

    /// <summary>
    /// All uniform setters write to the program most recently made current with GlUseProgram.
    /// </summary>
    void GlUniform1Int(int location, int value);

    void GlUniform1Float(int location, float value);

    void GlUniform3(int location, float x, float y, float z);

    void GlUniform4(int location, float x, float y, float z, float w);

    /// <summary>
    /// The sixteen values are passed one by one; with transpose true, OpenGL reads them in
    /// row-major order instead of column-major order.
    /// </summary>
    void GlUniformMatrix4(int location, bool transpose, float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24, float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44);

    void GlUniformMatrix3(int location, bool transpose, float m11, float m12, float m13, float m21, float m22, float m23, float m31, float m32, float m33);

    /// <summary>
    /// Describes the layout within the buffer bound as the array buffer at the moment of the call;
    /// stride and offset are in bytes.
    /// </summary>
    void GlVertexAttribPointer(int index, int size, VertexAttribPointerType type, bool normalized, int stride, int offset);

    /// <summary>
    /// A divisor of 0 advances the attribute once per vertex; 1 advances it once per instance in
    /// GlDrawArraysInstanced.
    /// </summary>
    void GlVertexAttribDivisor(int index, int divisor);

    int StartQuery();

    /// <summary>
    /// Takes the id returned by StartQuery and returns the elapsed time as a float.
    /// </summary>
    float StopQueryMs(int query);
}
