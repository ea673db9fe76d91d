// Names under which the program writes the maths types declared beside this file.
global using Vector2d = FLanguage.Vector2d;
global using Vector2D = FLanguage.Vector2d;
global using Vector64 = FLanguage.Vector2d;
global using Point2D = FLanguage.Vector2d;
global using PlanarVector = FLanguage.Vector2d;
global using PointD = FLanguage.Vector2d;
global using MarginLength = FLanguage.Vector2d;
