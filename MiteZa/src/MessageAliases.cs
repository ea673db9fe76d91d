// Message-bus message types under the names their subscribers use: eu is the support-renderer
// settings change (AttachedObjectPanel2 publishes it; the picked panels rescale on it).
global using eu = SettingsChangedMessage;
