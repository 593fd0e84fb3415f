/*
 * Delegate, flag enums and sequentially laid out structs whose field order matches native avatar
 * data, so values can be marshalled across the managed and native boundary.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The specification arrives only as a raw pointer, so it must be read by marshalling.
/// </summary>
public delegate void specificationCallback(IntPtr specification);

/// <summary>
/// Values are powers of two and combine by bitwise OR, so FirstPerson | ThirdPerson is 3.
/// </summary>
[Flags]
public enum ovrAvatarVisibilityFlags
{
    FirstPerson = 1,
    ThirdPerson = 2,
    SelfOccluding = 4,
}

[StructLayout(LayoutKind.Sequential)]
public struct ovrAvatarVisemes
{
    public UInt32 visemeParamCount;

    /// <summary>
    /// This is marshalled as an inline block of 32 floats, so the array needs at least 32 elements
    /// when it is sent to native code.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public float[] visemeParams;
}

[StructLayout(LayoutKind.Sequential)]
public struct ovrAvatarTransform
{
    public Vector3 position;
    public Quaternion orientation;
    public Vector3 scale;
}

public enum ovrAvatarTextureFormat
{
    RGB24,
    DXT1,
    DXT5,
    ASTC_RGB_6x6,
    ASTC_RGB_6x6_MIPMAPS,

    /// <summary>
    /// Count is 5, the number of formats listed before it.
    /// </summary>
    Count,
};

//c++ - c# Interop struct 
[StructLayout(LayoutKind.Sequential)]
public struct ovrAvatarTextureAssetData // ovrAvatarTextureAssetData
{
    public ovrAvatarTextureFormat format;
    public UInt32 sizeX, sizeY, mipCount;
    public UInt64 textureDataSize;
    public IntPtr textureData;
};

[Flags]
public enum ovrAvatarTouch
{
    One = 1,
    Two = 2,
    Joystick = 4,
    ThumbRest = 8,

    /// <summary>
    /// Index is 16 and Pointing is 64, so no member uses 32.
    /// </summary>
    Index = 16,

    Pointing = 64,
    ThumbUp = 128,
}
