// MachineSettingsPanel's "copy profile to machine" picker is the printer picker panel.
global using MachinePickerDialog = MachineSelectionPanel;
