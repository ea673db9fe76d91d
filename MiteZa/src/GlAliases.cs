// BlendFactor is the GL blend factor that GlApi/GlWrapper and their callers use for both the source
// and the destination factor; OpenTK 2.0 splits it into BlendingFactorSrc/BlendingFactorDest with the
// same values, so GlWrapper casts the destination argument.
global using BlendFactor = OpenTK.Graphics.OpenGL.BlendingFactorSrc;
// `global using OpenTK.Graphics.OpenGL` makes Boolean and PixelFormat ambiguous: the program means
// System.Boolean, and PixelFormat is the GL pixel format (GlApi, GlWrapper and their callers); the
// few System.Drawing.Imaging.PixelFormat uses name that type in full.
global using Boolean = System.Boolean;
global using PixelFormat = OpenTK.Graphics.OpenGL.PixelFormat;
