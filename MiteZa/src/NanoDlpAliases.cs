// The NanoDLP upload panel names the NanoDLP profile without the F prefix.
global using NanoDLPProfile = MiteZa.fprinterconnect.nanodlp.FNanoDLPProfile;
