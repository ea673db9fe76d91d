// Other names under which the program writes types declared elsewhere in the sources.
global using FStl = MiteZa.objects.StlModel;
global using MeshIssue = DefectType;
global using NanoDLPProfile = MiteZa.fprinterconnect.nanodlp.FNanoDLPProfile;
global using PersistentRecord = RecordBase;
global using PropertyList = RecordBase;
