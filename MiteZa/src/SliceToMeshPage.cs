// SliceToMeshCommand's panel is ExposureSettingsPage: it collects exactly the ReductionSettings that
// SliceToMeshCommand.StartConversion reads (XY resolution, reduce mesh/percent, keep slice curves).
global using SliceToMeshPage = ExposureSettingsPage;
