// Shader kinds under the name ShaderProgram and ShaderProgram2 use.
global using ShaderKind = OpenTK.Graphics.OpenGL.ShaderType;
