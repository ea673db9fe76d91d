// ShowSlicePropertiesCommand opens its panel as SliceViewerEditor; that panel is ResinSelectionPanel,
// which shows the selected slice layer's pixel statistics (PrintJob.CreateLayerInfo) in a property
// grid, as ShowJobPropertiesCommand's ActiveSelectionPanel shows the job itself.
global using SliceViewerEditor = ResinSelectionPanel;
