using System;
using UnityEngine;

/// <summary>
/// A singleton started by the splash screen. Init does its setup, unregisters the object from
/// the splash screen and then calls callBack, which lets the splash start the next one.
/// </summary>
public interface IInitCallBack
{
    void Init(Action callBack);
}

/// <summary>
/// Called by the object pool on every component of an object being returned, so the next user
/// gets it as new.
/// </summary>
public interface IResetToDefaults
{
    void ResetToDefaults();
}

/// <summary>
/// A block of the generated track, placed and started by the environment generator.
/// </summary>
public interface IEnvBlock
{
    void Initialize();
    void Initialize(bool isAlphabetBlock, bool isJumpBlock);
    GameObject GetGameObject();
    float GetZOffset();
    Vector3 GetSize();
    void RegisterPickupGenerator(PickupGenerator pickupGenScript);
    void RegisterObstacleGenerator(ObstaclesGen obsGen);
}

/// <summary>
/// A part that sits on a platform and knows which platform it belongs to.
/// </summary>
public interface IPlatformComponent
{
    GameObject GetPlatform();
}

/// <summary>
/// A menu that fills itself in once it has been taken from the pool.
/// </summary>
public interface IInitialize
{
    void Initialize();
}
