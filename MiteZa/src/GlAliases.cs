// The GL enums that GlApi/GlWrapper and their callers name differently from OpenTK 2.0: each name
// below is the OpenTK enum that GlWrapper hands it to. BlendFactor is used for both the source and
// the destination factor; OpenTK splits them into BlendingFactorSrc/BlendingFactorDest with the same
// values, so GlWrapper casts the destination argument.
global using BlendFactor = OpenTK.Graphics.OpenGL.BlendingFactorSrc;
global using GlCapability = OpenTK.Graphics.OpenGL.EnableCap;
global using GlParameter = OpenTK.Graphics.OpenGL.GetPName;
global using StateFlag = OpenTK.Graphics.OpenGL.ClearBufferMask;
global using RenderbufferFormat = OpenTK.Graphics.OpenGL.RenderbufferStorage;
global using ExternalFormat = OpenTK.Graphics.OpenGL.PixelInternalFormat;
global using BufferUsage = OpenTK.Graphics.OpenGL.BufferUsageHint;
global using AttribType = OpenTK.Graphics.OpenGL.VertexAttribPointerType;
global using TextureParameter = OpenTK.Graphics.OpenGL.TextureParameterName;
global using TextureWrap = OpenTK.Graphics.OpenGL.TextureWrapMode;
global using MipmapTarget = OpenTK.Graphics.OpenGL.GenerateMipmapTarget;
global using FramebufferStatus = OpenTK.Graphics.OpenGL.FramebufferErrorCode;
global using ClearBuffer = OpenTK.Graphics.OpenGL.ReadBufferMode;
// `global using OpenTK.Graphics.OpenGL` makes Boolean and PixelFormat ambiguous: the program means
// System.Boolean, and PixelFormat is the GL pixel format (GlApi, GlWrapper and their callers); the
// few System.Drawing.Imaging.PixelFormat uses name that type in full.
global using Boolean = System.Boolean;
global using PixelFormat = OpenTK.Graphics.OpenGL.PixelFormat;
