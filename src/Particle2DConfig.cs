/*
 * Holds the tunable settings of a 2D particle emitter as plain serializable fields, so Unity can
 * save them and show them in the Inspector. Header attributes group the fields into emitter,
 * particle, gravity, radial and color settings, and most numeric settings pair a base value with a
 * matching variance field.
 */
using UnityEngine;
using System;

/// <summary>
/// 粒子配置数据类
/// </summary>
[Serializable]
public class Particle2DConfig
{
    [Header("Emitter Configuration")]
    public Particle2D.EmitterType emitterType;
    /// <summary>
    /// Range only shapes the Inspector slider; values assigned from code are not clamped by it.
    /// </summary>
    [Range(0, 1000)]
    public int maxParticles = 500;
    
    [Range(0, 60)]
    public float defaultDuration = 1.0f;
    public bool isLooop = true;
    
    [Range(0, 1000)]
    public float emitterXVariance;
    [Range(0, 1000)]
    public float emitterYVariance;

    [Header("Particle Configuration")]
    [Range(0, 60)]
    public float lifespan = 2.0f;

    [Range(0, 60)]
    public float lifespanVariance = 1.9f;
    [Range(0, 600)]
    public float startSize = 70;

    [Range(0, 600)]
    public float startSizeVariance = 49.53f;
    [Range(0, 600)]
    public float endSize = 10;

    [Range(0, 600)]
    public float endSizeVariance = 5;
    /// <summary>
    /// Angle sliders end at 6.28, roughly 2π, so they span about one turn in radians.
    /// </summary>
    [Range(0, 6.28f)]
    public float emitAngle = -4.7123f;

    [Range(0, 6.28f)]
    public float emitAngleVariance = -0.0349f;
    [Range(0, 6.28f)]
    public float startRotation = 0;

    [Range(0, 6.28f)]
    public float startRotationVariance = 0;
    [Range(0, 6.28f)]
    public float endRotation = 0;

    [Range(0, 6.28f)]
    public float endRotationVariance = 0;

    [Header("Gravity Configuration")]
    [Range(-1000, 1000)]
    public float gravityX = 0;
    [Range(-1000, 1000)]
    public float gravityY = 0;
    [Range(-1000, 1000)]
    public float speed = 100;

    [Range(0, 1000)]
    public float speedVariance = 30;
    [Range(-1000, 1000)]
    public float radialAcceleration = 0;

    [Range(-1000, 1000)]
    public float radialAccelerationVariance = 0;
    [Range(-1000, 1000)]
    public float tangentialAcceleration;

    [Range(-1000, 1000)]
    public float tangentialAccelerationVariance;

    [Header("Radial Configuration ")]
    [Range(0, 600)]
    public float maxRadius = 100;

    [Range(0, 600)]
    public float maxRadiusVariance = 0;
    [Range(0, 600)]
    public float minRadius = 0;

    [Range(0, 600)]
    public float minRadiusVariance = 0;
    [Range(0, 720)]
    public float rotatePerSecond = 0;

    [Range(0, 720)]
    public float rotatePerSecondVariance = 0;

    [Header("Color Configuration")]
    public Color startColor = new Color(255 / 255.0f, 0.3593508f, 0 / 255.0f, 158 / 255.0f);
    public Color startColorVariance = new Color(0 / 255.0f, 0 / 255.0f, 0 / 255.0f, 0 / 255.0f);
    public Color endColor = new Color(255 / 255.0f, 0.3593508f, 0 / 255.0f, 255 / 255.0f);
    public Color endColorVariance = new Color(0 / 255.0f, 0 / 255.0f, 0 / 255.0f, 0 / 255.0f);
}
