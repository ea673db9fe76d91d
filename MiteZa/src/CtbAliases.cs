// CtbProject names the CTB preview run lists FCtbPrevImageData; the SyleLia class that holds them
// is FLorririaPrevImageData.
global using FCtbPrevImageData = SyleLia.FLorririaPrevImageData;
