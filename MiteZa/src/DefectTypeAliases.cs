// MeshCheckPanel names the mesh defect kinds MeshIssue.
global using MeshIssue = DefectType;
