// Shader kinds and shader parameters under the names ShaderProgram and ShaderProgram2 use.
global using ShaderKind = OpenTK.Graphics.OpenGL.ShaderType;
global using nc = OpenTK.Graphics.OpenGL.ShaderParameter;
