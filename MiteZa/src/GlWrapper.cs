/*
 * Wraps OpenTK's OpenGL binding behind GlApi. Most methods pass their arguments straight to the
 * matching GL call, converting enums, byte colors, texture unit indices or matrix components along
 * the way. It also keeps an in-memory message list that can be flushed to a text file. It times
 * GPU work with TimeElapsed queries, which StartQuery opens and StopQueryMs closes. Driver debug
 * output goes to a logger installed by EnableDebugOutput; that logger and the debug callback are
 * static, so all instances share them and the latest EnableDebugOutput call decides where messages
 * go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using OpenTK.Graphics.OpenGL;

public sealed class GlWrapper : GlApi
{
    bool loggingEnabled;
    /// <summary>
    /// Static target for OnDebugMessage, set by EnableDebugOutput and shared by every instance;
    /// while it is null, debug messages are dropped.
    /// </summary>
    static Action<string> logger;
    /// <summary>
    /// Buffer filled by Log and LogWithPrefix and written out by FlushLog; 1000 is only the initial
    /// capacity, and the list grows past it.
    /// </summary>
    public List<String> Messages = new List<string>(1000);

    public GlWrapper()
    {
    }

    /// <summary>
    /// Held in a static field so the delegate handed to native code by DebugMessageCallback stays
    /// referenced and is not garbage-collected while the driver can still call it.
    /// </summary>
    public static DebugProc debugCallback = OnDebugMessage;

    public void EnableLogging()
    {
        this.loggingEnabled = true;
    }

    public void DisableLogging()
    {
        this.loggingEnabled = false;
    }

    public void Log(string a)
    {
        this.Messages.Add(a);
    }

    public void ClearLog()
    {
        this.Messages.Clear();
    }

    /// <summary>
    /// Overwrites RenderDiary.txt in the current working directory with one line per buffered
    /// message. The buffer is left as it is, so without ClearLog the next flush writes the same
    /// messages again.
    /// </summary>
    public void FlushLog()
    {
        File.WriteAllLines("RenderDiary.txt", this.Messages.ToArray());
    }

    /// <summary>
    /// The second argument comes first: LogWithPrefix("draw", "frame 3") adds "frame 3 | draw".
    /// </summary>
    public void LogWithPrefix(string a, string d)
    {
        this.Messages.Add(d + " | " + a);
    }

    /// <summary>
    /// Walks at most the ten innermost stack frames, prepending each method name with "&lt;-" so
    /// frame 0 ends up rightmost; a frame whose method cannot be read is passed over by the catch.
    /// </summary>
    public static void LogCallerChain()
    {
        System.Diagnostics.StackFrame[] frames = new System.Diagnostics.StackTrace().GetFrames();
        string chain = string.Empty;
        for (int i = 0; i < 10; i++)
        {
            if (frames.Length > i)
            {
                try
                {
                    chain = frames[i].GetMethod().Name + "<-" + chain;
                }
                catch (System.Exception ex)
                {
                    string message = ex.Message;
                }
            }
        }
    }

    public void GlBlitFramebuffer(int srcX0, int srcY0,
        int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1,
        ClearBufferMask mask, BlitFramebufferFilter filter)
    {
        OpenTK.Graphics.OpenGL.GL.BlitFramebuffer(srcX0, srcY0,
        srcX1, srcY1, dstX0, dstY0, dstX1, dstY1,
        mask, filter);
    }

    /// <summary>
    /// The destination factor is cast from BlendFactor to OpenTK's BlendingFactorDest, which keeps
    /// the numeric GL constant, so only factors valid as destination factors should be passed.
    /// </summary>
    public void GlBlendFunc(BlendFactor sFactor, BlendFactor dFactor)
    {
        OpenTK.Graphics.OpenGL.GL.BlendFunc(sFactor, (BlendingFactorDest)dFactor);
    }

    /// <summary>
    /// Uses the same cast as GlBlendFunc for both destination factors; the first pair sets the RGB
    /// source and destination factors, the second pair the alpha ones.
    /// </summary>
    public void GlBlendFuncSeparate(BlendFactor rSFactor, BlendFactor rDFactor, BlendFactor aSFactor, BlendFactor aDFactor)
    {
        OpenTK.Graphics.OpenGL.GL.BlendFuncSeparate(rSFactor, (BlendingFactorDest)rDFactor, aSFactor, (BlendingFactorDest)aDFactor);
    }

    public void GlBlendEquation(BlendEquationMode a)
    {
        OpenTK.Graphics.OpenGL.GL.BlendEquation(a);
    }

    public void GlBindTexture(TextureTarget a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.BindTexture(a, d);
    }

    public void GlBindRenderbuffer(RenderbufferTarget a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.BindRenderbuffer(a, d);
    }

    public void GlBindFramebuffer(FramebufferTarget a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.BindFramebuffer(a, d);
    }

    public void GlBindBuffer(BufferTarget a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.BindBuffer(a, d);
    }

    public void GlBindAttribLocation(int a, int d, string o)
    {
        OpenTK.Graphics.OpenGL.GL.BindAttribLocation(a, d, o);
    }

    public void GlViewport(int a, int d, int o, int t)
    {
        OpenTK.Graphics.OpenGL.GL.Viewport(a, d, o, t);
    }

    public void GlUseProgram(int a)
    {
        OpenTK.Graphics.OpenGL.GL.UseProgram(a);
    }

    public void GlLinkProgram(int a)
    {
        OpenTK.Graphics.OpenGL.GL.LinkProgram(a);
    }

    public void GlAttachShader(int a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.AttachShader(a, d);
    }

    public void GlLineWidth(float a)
    {
        OpenTK.Graphics.OpenGL.GL.LineWidth(a);
    }

    /// <summary>
    /// Generates a query object and begins a TimeElapsed query on it. The returned id must be
    /// passed to StopQueryMs. GL allows only one active TimeElapsed query at a time, so calls must
    /// not nest.
    /// </summary>
    public int StartQuery()
    {
        int id = GL.GenQuery();
        GL.BeginQuery(QueryTarget.TimeElapsed, id);
        return id;
    }

    /// <summary>
    /// Ends the active TimeElapsed query, then spins on QueryResultAvailable until the GPU has
    /// finished, blocking the calling thread for as long as the queued work takes. The result is in
    /// nanoseconds, so 2,500,000 ns becomes 2.5 ms. The query object is deleted here, so the id
    /// cannot be used again.
    /// </summary>
    public float StopQueryMs(int a)
    {
        GL.EndQuery(QueryTarget.TimeElapsed);
        int ready = 0;
        while (ready == 0)
        {
            GL.GetQueryObject(a, GetQueryObjectParam.QueryResultAvailable, out ready);
        }

        long elapsedTime;
        GL.GetQueryObject(a, GetQueryObjectParam.QueryResult, out elapsedTime);
        GL.DeleteQuery(a);
        // Get the elapsed time for rendering
        return elapsedTime / 1000000.0f;
    }

    public void GlBindVertexArray(int a)
    {
        OpenTK.Graphics.OpenGL.GL.BindVertexArray(a);
    }

    /// <summary>
    /// d is the data size in bytes, not the element count; 100 floats need 400.
    /// </summary>
    public void GlBufferData<T2>(BufferTarget a, IntPtr d, T2[] o, BufferUsageHint t) where T2 : struct
    {
        OpenTK.Graphics.OpenGL.GL.BufferData<T2>(a, d, o, t);
    }

    /// <summary>
    /// d is the byte offset into the bound buffer, and o is the byte size of the data copied from
    /// t.
    /// </summary>
    public void GlBufferSubData<T2>(BufferTarget a, IntPtr d, IntPtr o, T2[] t) where T2 : struct
    {
        OpenTK.Graphics.OpenGL.GL.BufferSubData<T2>(a, d, o, t);
    }

    public FramebufferErrorCode GlCheckFramebufferStatus(FramebufferTarget a)
    {
        return OpenTK.Graphics.OpenGL.GL.CheckFramebufferStatus(a);
    }

    public void GlClear(ClearBufferMask a)
    {
        OpenTK.Graphics.OpenGL.GL.Clear(a);
    }

    /// <summary>
    /// Each int is cast to a byte, so the values are 0–255 channels and anything outside wraps (300
    /// becomes 44); Color4's byte constructor then scales them to 0–1.
    /// </summary>
    public void GlClearColor(int a, int d, int o, int t)
    {
        OpenTK.Graphics.OpenGL.GL.ClearColor(new OpenTK.Graphics.Color4((byte)a, (byte)d, (byte)o, (byte)t));
    }

    public void GlClearColor(float a, float d, float o, float t)
    {
        OpenTK.Graphics.OpenGL.GL.ClearColor(a, d, o, t);
    }

    public void GlClearStencil(int a)
    {
        OpenTK.Graphics.OpenGL.GL.ClearStencil(a);
    }

    public void GlColorMask(bool a, bool d, bool o, bool t)
    {
        OpenTK.Graphics.OpenGL.GL.ColorMask(a, d, o, t);
    }

    public void GlCompileShader(int a)
    {
        OpenTK.Graphics.OpenGL.GL.CompileShader(a);
    }

    public int GlCreateProgram()
    {
        return OpenTK.Graphics.OpenGL.GL.CreateProgram();
    }

    /// <summary>
    /// a is a unit index added to Texture0, so 0 selects Texture0 and 3 selects Texture3; passing
    /// the TextureUnit enum value itself would overshoot.
    /// </summary>
    public void GlActiveTexture(int a)
    {
        OpenTK.Graphics.OpenGL.GL.ActiveTexture(TextureUnit.Texture0 + a);
    }

    /// <summary>
    /// The cast keeps the numeric value, so the incoming enum must use the same GL constants as
    /// OpenTK's ShaderType.
    /// </summary>
    public int GlCreateShader(ShaderType a)
    {
        return OpenTK.Graphics.OpenGL.GL.CreateShader((OpenTK.Graphics.OpenGL.ShaderType)a);
    }

    public void GlCullFace(CullFaceMode a)
    {
        OpenTK.Graphics.OpenGL.GL.CullFace(a);
    }

    public void GlDeleteBuffer(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteBuffer(a);
    }

    public void GlDeleteFramebuffer(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteFramebuffer(a);
    }

    public void GlDeleteProgram(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteProgram(a);
    }

    public void GlDeleteRenderbuffer(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteRenderbuffer(a);
    }

    public void GlDeleteShader(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteShader(a);
    }

    public void GlDeleteTexture(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteTexture(a);
    }

    public void GlDeleteVertexArray(int a)
    {
        OpenTK.Graphics.OpenGL.GL.DeleteVertexArray(a);
    }

    public void GlDepthMask(bool a)
    {
        OpenTK.Graphics.OpenGL.GL.DepthMask(a);
    }

    public void GlClearDepth(float a)
    {
        OpenTK.Graphics.OpenGL.GL.ClearDepth(a);
    }

    public void GlDetachShader(int a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.DetachShader(a, d);
    }

    public void GlDisable(EnableCap a)
    {
        OpenTK.Graphics.OpenGL.GL.Disable(a);
    }

    public void GlEnable(EnableCap a)
    {
        OpenTK.Graphics.OpenGL.GL.Enable(a);
    }

    public void GlDrawArrays(PrimitiveType a, int d, int o)
    {
        OpenTK.Graphics.OpenGL.GL.DrawArrays(a, d, o);
    }

    /// <summary>
    /// Indices are read as 32-bit unsigned ints. d is the index count and o is a byte offset into
    /// the bound element buffer, so starting at the tenth index means o = 36.
    /// </summary>
    public void GlDrawElements(PrimitiveType a, int d, int o)
    {
        OpenTK.Graphics.OpenGL.GL.DrawElements(a, d, DrawElementsType.UnsignedInt, o);
    }

    public void GlDrawArraysInstanced(PrimitiveType a, int d, int o, int t)
    {
        OpenTK.Graphics.OpenGL.GL.DrawArraysInstanced(a, d, o, t);
    }

    public void GlEnableVertexAttribArray(int a)
    {
        OpenTK.Graphics.OpenGL.GL.EnableVertexAttribArray(a);
    }

    public void GlFramebufferRenderbuffer(FramebufferTarget a, FramebufferAttachment d, RenderbufferTarget o, int t)
    {
        OpenTK.Graphics.OpenGL.GL.FramebufferRenderbuffer(a, d, o, t);
    }

    public void GlFrontFace(FrontFaceDirection a)
    {
        OpenTK.Graphics.OpenGL.GL.FrontFace(a);
    }

    public int GlGenBuffer()
    {
        return OpenTK.Graphics.OpenGL.GL.GenBuffer();
    }

    public void GlGenerateMipmap(GenerateMipmapTarget a)
    {
        OpenTK.Graphics.OpenGL.GL.GenerateMipmap(a);
    }

    public void GlGenFramebuffers(int a, out int d)
    {
        OpenTK.Graphics.OpenGL.GL.GenFramebuffers(a, out d);
    }

    public void GlGenRenderbuffers(int a, out int d)
    {
        OpenTK.Graphics.OpenGL.GL.GenRenderbuffers(a, out d);
    }

    public void GlGenVertexArrays(int a, out int d)
    {
        OpenTK.Graphics.OpenGL.GL.GenVertexArrays(a, out d);
    }

    public int GlGenTexture()
    {
        return OpenTK.Graphics.OpenGL.GL.GenTexture();
    }

    public int GlGetAttribLocation(int a, string d)
    {
        return OpenTK.Graphics.OpenGL.GL.GetAttribLocation(a, d);
    }

    public ErrorCode GlGetError()
    {
        return OpenTK.Graphics.OpenGL.GL.GetError();
    }

    public int GlGetInteger(GetPName a)
    {
        return OpenTK.Graphics.OpenGL.GL.GetInteger(a);
    }

    /// <summary>
    /// d must be large enough to hold every value GL writes for the parameter.
    /// </summary>
    public void GlGetIntegers(GetPName a, int[] d)
    {
        OpenTK.Graphics.OpenGL.GL.GetInteger(a, d);
    }

    public string GlGetProgramInfoLog(int a)
    {
        return OpenTK.Graphics.OpenGL.GL.GetProgramInfoLog(a);
    }

    public string GlGetShaderInfoLog(int a)
    {
        return OpenTK.Graphics.OpenGL.GL.GetShaderInfoLog(a);
    }

    public void GlGetShader(int a, ShaderParameter d, out int o)
    {
        OpenTK.Graphics.OpenGL.GL.GetShader(a, d, out o);
    }

    public string GlGetString(StringName a)
    {
        return OpenTK.Graphics.OpenGL.GL.GetString(a);
    }

    public int GlGetUniformLocation(int a, string d)
    {
        return OpenTK.Graphics.OpenGL.GL.GetUniformLocation(a, d);
    }

    public void GlPixelStore(PixelStoreParameter a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.PixelStore(a, d);
    }

    public void GlPointSize(float a)
    {
        OpenTK.Graphics.OpenGL.GL.PointSize(a);
    }

    public void GlPolygonMode(MaterialFace a, PolygonMode d)
    {
        OpenTK.Graphics.OpenGL.GL.PolygonMode(a, d);
    }

    public void GlPolygonOffset(float a, float d)
    {
        OpenTK.Graphics.OpenGL.GL.PolygonOffset(a, d);
    }

    public void GlScissor(int a, int d, int o, int t)
    {
        OpenTK.Graphics.OpenGL.GL.Scissor(a, d, o, t);
    }

    public void GlReadBuffer(ReadBufferMode a)
    {
        OpenTK.Graphics.OpenGL.GL.ReadBuffer(a);
    }

    public void GlDrawBuffer(DrawBufferMode a)
    {
        OpenTK.Graphics.OpenGL.GL.DrawBuffer(a);
    }

    /// <summary>
    /// Reads the o-by-t block whose lower-left corner is (a, d) from the current read buffer into
    /// by. by must hold width × height × the pixel size for the format and type: 4 × 4 RGBA
    /// unsigned bytes need 64.
    /// </summary>
    public void GlReadPixels<T>(int a, int d, int o, int t, PixelFormat w, PixelType @as, T[] by) where T : struct
    {
        OpenTK.Graphics.OpenGL.GL.ReadPixels<T>(a, d, o, t, w, @as, by);
    }

    /// <summary>
    /// Same read, but into unmanaged memory, or into a byte offset of the buffer when a pixel-pack
    /// buffer is bound.
    /// </summary>
    public void GlReadPixelsPointer(int a, int d, int o, int t, PixelFormat w, PixelType @as, IntPtr by)
    {
        OpenTK.Graphics.OpenGL.GL.ReadPixels(a, d, o, t, w, @as, by);
    }

    public void GlRenderbufferStorage(RenderbufferTarget a, RenderbufferStorage d, int o, int t)
    {
        OpenTK.Graphics.OpenGL.GL.RenderbufferStorage(a, d, o, t);
    }

    public void GlRenderbufferStorageMultisample(RenderbufferTarget a, int d, RenderbufferStorage o, int t, int w)
    {
        OpenTK.Graphics.OpenGL.GL.RenderbufferStorageMultisample(a, d, o, t, w);
    }

    public void GlShaderSource(int a, string d)
    {
        OpenTK.Graphics.OpenGL.GL.ShaderSource(a, d);
    }

    public void GlStencilFunc(StencilFunction a, int d, uint o)
    {
        OpenTK.Graphics.OpenGL.GL.StencilFunc(a, d, o);
    }

    public void GlDepthFunc(DepthFunction a)
    {
        OpenTK.Graphics.OpenGL.GL.DepthFunc(a);
    }

    public void GlStencilFuncSeparate(StencilFace a, StencilFunction d, int o, uint t)
    {
        OpenTK.Graphics.OpenGL.GL.StencilFuncSeparate(a, d, o, t);
    }

    public void GlStencilMask(uint a)
    {
        OpenTK.Graphics.OpenGL.GL.StencilMask(a);
    }

    public void GlStencilOp(StencilOp a, StencilOp d, StencilOp o)
    {
        OpenTK.Graphics.OpenGL.GL.StencilOp(a, d, o);
    }

    /// <summary>
    /// The arguments are, in order: target, mip level, internal format, width, height, border,
    /// pixel format, pixel type and data.
    /// </summary>
    public void GlTexImage2D<T>(TextureTarget a, int d, PixelInternalFormat o, int t, int w, int @as, PixelFormat by, PixelType @do, T[] id) where T : struct
    {
        OpenTK.Graphics.OpenGL.GL.TexImage2D<T>(a, d, o, t, w, @as, by, @do, id);
    }

    public void GlTexImage3D<T>(TextureTarget a, int d, PixelInternalFormat o, int t, int w, int @as, int by, PixelFormat @do, PixelType id, T[] @if) where T : struct
    {
        OpenTK.Graphics.OpenGL.GL.TexImage3D<T>(a, d, o, t, w, @as, by, @do, id, @if);
    }

    public void GlTexParameter(TextureTarget a, TextureParameterName d, int o)
    {
        OpenTK.Graphics.OpenGL.GL.TexParameter(a, d, o);
    }

    public void GlUniform1Int(int a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.Uniform1(a, d);
    }

    public void GlUniform1Float(int a, float d)
    {
        OpenTK.Graphics.OpenGL.GL.Uniform1(a, d);
    }

    public void GlUniform3(int a, float d, float o, float t)
    {
        OpenTK.Graphics.OpenGL.GL.Uniform3(a, d, o, t);
    }

    public void GlUniform4(int alocation, float x, float y, float z, float w)
    {
        OpenTK.Graphics.OpenGL.GL.Uniform4(alocation, x, y, z, w);
    }

    /// <summary>
    /// Builds OpenTK's Matrix4 from the sixteen values in order, with the am0x values forming its
    /// first row, then uploads it; atranspose goes to GL unchanged.
    /// </summary>
    public void GlUniformMatrix4(int alocation, bool atranspose, float am00, float am01, float am02, float am03, float am10, float am11,
        float am12, float am13, float am20, float am21, float am22, float am23, float am30, float am31, float am32, float am33)
    {
        OpenTK.Matrix4 matrix = new OpenTK.Matrix4(am00, am01, am02,
        am03, am10, am11, am12, am13, am20, am21, am22, am23,
        am30, am31, am32, am33);
        OpenTK.Graphics.OpenGL.GL.UniformMatrix4(alocation, atranspose, ref matrix);
    }

    /// <summary>
    /// Works like GlUniformMatrix4, for a 3×3 matrix of nine values.
    /// </summary>
    public void GlUniformMatrix3(int alocation, bool atranspose, float am00, float am01, float am02,
        float am10, float am11,
        float am12, float am20, float am21, float am22)
    {
        OpenTK.Matrix3 matrix = new OpenTK.Matrix3(am00, am01, am02,
        am10, am11, am12, am20, am21, am22);
        OpenTK.Graphics.OpenGL.GL.UniformMatrix3(alocation, atranspose, ref matrix);
    }

    public void GlVertexAttribPointer(int a, int d, VertexAttribPointerType o, bool t, int w, int @as)
    {
        OpenTK.Graphics.OpenGL.GL.VertexAttribPointer(a, d, o, t, w, @as);
    }

    public void GlVertexAttribDivisor(int a, int d)
    {
        OpenTK.Graphics.OpenGL.GL.VertexAttribDivisor(a, d);
    }

    /// <summary>
    /// Installs a as the static logger, enables debug output and registers the shared callback with
    /// a zero user parameter; because logger is static, a later call from any instance replaces it.
    /// </summary>
    public void EnableDebugOutput(Action<string> a)
    {
        logger = a;
        OpenTK.Graphics.OpenGL.GL.Enable(EnableCap.DebugOutput);
        OpenTK.Graphics.OpenGL.GL.DebugMessageCallback(debugCallback, IntPtr.Zero);
    }

    /// <summary>
    /// Called by the driver for each debug message. The message pointer is read as a
    /// null-terminated ANSI string, and length is not used. userParam is zero as registered, which
    /// yields a null string. Lines look like "[OGL]: &lt;type&gt;: &lt;severity&gt;-&lt;text&gt;".
    /// Nothing is logged when no logger is set or when both strings are empty, and nothing here is
    /// added to Messages.
    /// </summary>
    public static void OnDebugMessage(DebugSource source, DebugType type, int id, DebugSeverity severity, int length, IntPtr message, IntPtr userParam)
    {
        if (message != IntPtr.Zero)
        {
            var text = Marshal.PtrToStringAnsi(message);
            var userText = Marshal.PtrToStringAnsi(userParam);
            var line = "[OGL]: " + type.ToString() + ": " + severity.ToString() + "-";
            if (!string.IsNullOrEmpty(text))
            {
                line += text;
            }

            if (!string.IsNullOrEmpty(userText))
            {
                line += userText;
            }

            if (logger != null)
            {
                if (!string.IsNullOrEmpty(text) || !string.IsNullOrEmpty(userText))
                {
                    logger(line);
                }
            }
        }
    }
}
