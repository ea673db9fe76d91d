// The console commands that take only a machine id name their options object three ways.
global using MachineIdSettings = MachineIdSetting;
global using MachineIdentity = MachineIdSetting;
global using MachineIdentity2 = MachineIdSetting;
