// Other names under which the program writes types declared elsewhere in the sources.
global using FStl = MiteZa.objects.StlModel;
global using MeshIssue = DefectType;
global using NanoDLPProfile = MiteZa.fprinterconnect.nanodlp.FNanoDLPProfile;
global using PersistentRecord = RecordBase;
global using PropertyList = RecordBase;
global using NestingPartOrder = MiteZa.fsettings.NestingPartOrder;
global using MachineIdSettings = MachineIdSetting;
global using MachineIdentity = MachineIdSetting;
global using MachineIdentity2 = MachineIdSetting;
global using ckz = ExposureSettings;
global using bfe = LocalizedDescriptionAttribute;
global using bud = ViewStateSnapshot;
global using ajm = OpenTK.Graphics.OpenGL.ShaderType;
global using ShaderKind = OpenTK.Graphics.OpenGL.ShaderType;
global using nc = OpenTK.Graphics.OpenGL.ShaderParameter;
