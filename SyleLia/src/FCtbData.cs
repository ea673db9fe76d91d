using System;
using System.Collections.Generic;
#pragma warning disable 1591
namespace SyleLia
{
    /// <summary>
    /// Print settings of a CTB file header, in the units CtbProject keeps: millimetres, seconds and
    /// the speeds of the profile.
    /// </summary>
    public class FCtbFileHead : IDisposable
    {
        public float machineSizeX;
        public float machineSizeY;
        public float machineSizeZ;
        public float layerHeight;
        public float normalLayerExposureTime;
        public float bottomLayerExposureTime;
        public float bottomLayerLiftHeight;
        public float bottomLayerLiftSpeed;
        public float normalLayerLiftHeight;
        public float normalLayerLiftSpeed;
        public float normalLayerDropSpeed;
        public float volume;
        public float weight;
        public float price;
        public float normalLayerLightOffTime;
        public float bottomLayerLightOffTime;
        public short normalLayerPWM;
        public short bottomLayerPWM;
        public float bottomLayerLiftHeight2;
        public float bottomLayerLiftSpeed2;
        public float normalLayerLiftHeight2;
        public float normalLayerLiftSpeed2;
        public float normalLayerDropHeight2;
        public float normalLayerDropSpeed2;
        public float bottomLayerDropSpeed;
        public float bottomLayerDropSpeed2;
        public float bottomLayerDropHeight2;
        public float restTimeBeforeLift;
        public float restTimeAfterRetract;
        public float restTimeAfterLift;
        public short transitionLayerNum;
        public uint bottomLayerNum;
        public uint resolutionX;
        public uint resolutionY;
        public uint totalLayerNum;
        public uint printTime;
        public string MachineType = string.Empty;

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One layer of a CTB file: its motion and exposure values and the image as runs. Entry i of
    /// ImageDataColor is the grey value halved, with bit 7 set when ImageDataLength[i] pixels
    /// repeat it (otherwise it is one pixel).
    /// </summary>
    public class FCtbLayerData : IDisposable
    {
        public readonly uint layerIndex;
        public float currZ;
        public float exposureTime;
        public float lightOffTime;
        public float liftHeight;
        public float liftSpeed;
        public float liftHeight2;
        public float liftSpeed2;
        public float dropSpeed;
        public float dropHeight2;
        public float dropSpeed2;
        public float restTimeBeforeLift;
        public float restTimeAfterLift;
        public float restTimeAfterRetract;
        public float pwm;
        public List<byte> ImageDataColor = new List<byte>();
        public List<uint> ImageDataLength = new List<uint>();

        public FCtbLayerData(uint layerIndex)
        {
            this.layerIndex = layerIndex;
        }

        public void Dispose()
        {
            ImageDataColor = null;
            ImageDataLength = null;
        }
    }

}
#pragma warning restore 1591
