/*
 * Shows one placed pond decoration as up to three stacked sprites and keeps its position, scale
 * and rotation in step with a data object, so each transform change made through the overridden
 * setters is also stored in that data. Initialise must run first, because those setters and the
 * Radius property read and write that data. On a drop it takes a smoke or ripple particle system
 * from pools shared by all decorations, sizes it from the decoration's radius, and runs a short
 * scale and rotation wobble as a coroutine. Picking the decoration up or disabling it stops the
 * wobble and restores the stored scale and rotation.
 */
using UnityEngine;

public class ZenPondDecorationClass : EasyMonoBehaviour
{
  [SerializeField]
  private GameObject _rippleParticlePrefab;
  [SerializeField]
  private GameObject _smokeParticlePrefab;
  /// <summary>
  /// Static pools shared by every decoration, created together on the first drop, so they use the
  /// particle prefabs of whichever decoration drops first.
  /// </summary>
  private static PrefabPool<ParticleSystem> _rippleParticleList = null;
  private static PrefabPool<ParticleSystem> _smokeParticleList = null;
  /// <summary>
  /// Depth comes from the stored z index times minus this spacing, so index 5 gives z = -0.005 and
  /// higher indices get more negative z.
  /// </summary>
  private const float Z_SPACING = 0.001f;

  [SerializeField]
  private SpriteRenderer _baseRenderer;
  [SerializeField]
  private SpriteRenderer _secondRenderer;
  [SerializeField]
  private SpriteRenderer _thirdRenderer;

  private ZenPondDecorationDataClass _data;
  private float _spriteRadius;
  private int _layerIndex = ZenPondDecorationManagerClass.FLOOR_LAYER;
  private Coroutine _scaleCoroutine = null;

  // Bounce by like, 5%
  private static AnimationCurve _bounceForm = new AnimationCurve(new Keyframe[]
  {
    new Keyframe(0f, 1f, 0f, 0f),
    new Keyframe(0.3f, 1.05f, 0f, 0f),
    new Keyframe(0.6f, 0.975f, 0f, 0f),
    new Keyframe(0.9f, 1.025f, 0f, 0f),
    new Keyframe(1.2f, 1f, 0f, 0f)
  });
  //Drop by like, 5%
  private static AnimationCurve _dropForm = new AnimationCurve(new Keyframe[]
  {
    new Keyframe(0f, 1f, 0f, 0f),
    new Keyframe(0.1f, 1.05f, 0f, 0f),
    new Keyframe(1f, 1f, 0f, 0f)
  });

  /// <summary>
  /// Rotation offsets in degrees, added to the stored rotation. The two middle key values are
  /// replaced with random ones on each drop, and because the curve is static, that change is shared
  /// by all instances.
  /// </summary>
  private static AnimationCurve _rotateForm = new AnimationCurve(new Keyframe[]
  {
    new Keyframe(0f, 0f, 0f, 0f),
    new Keyframe(0.15f, -1f, 0f, 0f),
    new Keyframe(0.45f, 1f, 0f, 0f),
    new Keyframe(1.1f, 0f, 0f, 0f)
  });

  public void Initialise(ZenPondDecorationDataClass inData, int inLayerIndex, Sprite[] inSpriteArray, Transform inSecondLayer, Transform inThirdLayer)
  {
    _data       = inData;
    _layerIndex = inLayerIndex;

    // These setters write into _data before moving the transform, so Initialise stores the values
    // again in their quantised form.
    x            = inData.x;
    y            = inData.y;
    z            = inData.z * -Z_SPACING;
    scaleXY      = inData.scale;
    rotationDegrees = inData.rotationInDegrees;
    // The array needs at least three entries when both extra renderers exist. Entry 0 must be
    // non-null, because its rect gives the radius below.
    _baseRenderer.sprite = inSpriteArray[0];

    if (_secondRenderer != null)
    {
      _secondRenderer.sprite = inSpriteArray[1];
    }
    if (_thirdRenderer != null)
    {
      _thirdRenderer.sprite = inSpriteArray[2];
    }

    // With ContentScaleFactor 1 this is 100/128 = 0.78125, so a 256x128 sprite gives a radius of
    // 256 * 0.5 * 0.78125 = 100.
    float decorationScale       = 100.0f / (128.0f * DeviceDetailsClass.Obj.ContentScaleFactor);
    _spriteRadius = Mathf.Max(inSpriteArray[0].rect.width, inSpriteArray[0].rect.height) * 0.5f * decorationScale;
    
    if (_secondRenderer != null)
    {
      // Renderers without a sprite are hidden; NumberOfLayers and HighestZ count only the active
      // ones.
      _secondRenderer.gameObject.SetActive(inSpriteArray[1] != null);
    }

    if (_thirdRenderer != null)
    {
      _thirdRenderer.gameObject.SetActive(inSpriteArray[2] != null);        
    }
    
    Vector3 newPos = Vector3.zero;

    if (_secondRenderer != null && inSpriteArray[1] != null && inSecondLayer != null)
    {
      newPos = _secondRenderer.transform.localPosition;
      // Sets the second renderer's local z to the second layer's depth relative to this object's
      // parent.
      newPos.z = inSecondLayer.transform.position.z - base.transform.parent.position.z;
      _secondRenderer.transform.localPosition = newPos;
    }

    if (_thirdRenderer != null && inSpriteArray[2] != null && inThirdLayer != null)
    {
      newPos = _thirdRenderer.transform.localPosition;
      // The third layer is offset from the second layer, so inSecondLayer must be non-null
      // whenever this branch runs.
      newPos.z = inThirdLayer.transform.position.z - inSecondLayer.transform.position.z;
      _thirdRenderer.transform.localPosition = newPos;
    }
  }

  public int LayerIndex { get { return _layerIndex; } }
  /// <summary>
  /// Checks from the top down: an active third renderer reports 3 even if the second one is hidden.
  /// </summary>
  public int NumberOfLayers 
  { 
    get
    {
      if (_thirdRenderer != null && _thirdRenderer.gameObject.activeSelf)
        return 3;

      if (_secondRenderer != null && _secondRenderer.gameObject.activeSelf)
        return 2;

      return 1;
    }
  }

  public float HighestZ
  {
    get
    {
      if (_thirdRenderer && _thirdRenderer.gameObject.activeSelf)
      {
        return _thirdRenderer.transform.position.z;
      }

      if (_secondRenderer != null && _secondRenderer.gameObject.activeSelf)
      {
        return _secondRenderer.transform.position.z;
      }

      return transform.position.z;
    }
  }
    
  public ZenPondDecorationDataClass Data
  {
    get
    {
      return _data;
    }
  }

  /// <summary>
  /// Stores first, then applies the stored value, so the transform shows the truncated whole
  /// number, for example 12.7 becomes 12.
  /// </summary>
  public override float x
  {
    set
    {
      _data.x = value;
      base.x = _data.x;
    }
  }

  public override float y
  {
    set
    {
      _data.y = value;
      base.y = _data.y;
    }
  }

  /// <summary>
  /// Set-only; index 3 stores 3 and places the object at z = -0.003.
  /// </summary>
  public int SetZByIndex
  {
    set
    {
      _data.z = value;
      z = _data.z * -Z_SPACING;
    }
  }

  /// <summary>
  /// Ignores scale; a radius of 100 gives 1.0.
  /// </summary>
  public float SpriteRadiusRatio { get { return _spriteRadius * 0.01f; } }
  /// <summary>
  /// Uses the stored scale, which lies between 0.7 and 1 for values set in that range.
  /// </summary>
  public float Radius { get { return _spriteRadius * _data.scale; } }

  public override float scaleXY
  {
    set
    {
      _data.scale = value;
      base.scaleXY = _data.scale;
    }
  }

  public override float rotationDegrees
  {
    set
    {
      _data.rotationInDegrees = value;
      base.rotationDegrees = _data.rotationInDegrees;
    }
  }

  /// <summary>
  /// Writes the same stored rotation field as rotationDegrees.
  /// </summary>
  public override float rotationRadians
  {
    set
    {
      _data.rotationInRadians = value;
      base.rotationRadians = _data.rotationInRadians;
    }
  }

  private void OnDisable()
  {
    ResetAnimation();
  }

  /// <summary>
  /// Checking only the ripple pool is enough, because both pools are created together. Before the
  /// first drop, this does nothing.
  /// </summary>
  public static void ClearAllParticles()
  {
    if (_rippleParticleList != null)
    {
      foreach (ParticleSystem particle in _rippleParticleList)
      {
        particle.gameObject.SetActive(false);
      }
      foreach (ParticleSystem particle in _smokeParticleList)
      {
        particle.gameObject.SetActive(false);
      }
    }
  }

  public void TriggerPickUpEffect()
  {
    ResetAnimation();
    AudioClass.Play("Zen_SFX_Deco_PickUp");
  }

  private void ResetAnimation()
  {
    // Assigning the stored values back leaves _data unchanged but undoes any wobble left on the
    // transform.
    scaleXY         = _data.scale;
    rotationDegrees = _data.rotationInDegrees;
    if (_scaleCoroutine != null) StopCoroutine(_scaleCoroutine);
  }

  public void TriggerDropEffect()
  {
    if (_rippleParticleList == null)
    {
      // Each pool gets a test on whether a system's object is active; systems become inactive
      // again through CheckWhenParticleSystemCompletes or ClearAllParticles.
      _rippleParticleList = new PrefabPool<ParticleSystem>(_rippleParticlePrefab, ZenPondClass.Obj.transform, (ParticleSystem pSystem) =>
      {
        return pSystem.gameObject.activeSelf;
      });
      _smokeParticleList = new PrefabPool<ParticleSystem>(_smokeParticlePrefab, ZenPondClass.Obj.transform, (ParticleSystem pSystem) =>
      {
        return pSystem.gameObject.activeSelf;
      });
    }

    ParticleSystem particle = null;

    // Decorations on the floor layer or below get smoke and the heavy sound; higher layers get
    // ripples and the light sound.
    if (_layerIndex <= ZenPondDecorationManagerClass.FLOOR_LAYER)  // If its a foundation
    {
      particle = _smokeParticleList.Get();
      var particleShape = particle.shape;

      var particleMain = particle.main;
      
      // A radius of 80 gives a shape radius of 88 and at most 80 particles.
      particleShape.radius     = Radius * 1.1f;
      particleMain.maxParticles = (int)Radius;

      AudioClass.Play("Zen_SFX_Deco_Place_Heavy");
    }
    else
    {
      particle                       = _rippleParticleList.Get();
      var particleDef                = particle.main;
      float radiusMultipler          = 2.0f;
      // A radius of 50 gives 100, so the start size ranges from 90 to 110.
      float decorationRadius         = Radius * radiusMultipler;
      ParticleSystem.MinMaxCurve mmc = particleDef.startSize;
      mmc.constantMin  = decorationRadius * 0.9f;
      mmc.constantMax  = decorationRadius * 1.1f;
      particleDef.startSize= mmc;
      AudioClass.Play("Zen_SFX_Deco_Place_Light");
    }

    particle.transform.position = transform.position;
    particle.gameObject.SetActive(true);

    CoroutineUtility.StartCoroutineImmediate(CheckWhenParticleSystemCompletes(particle));

    Keyframe[] rotateKeys = _rotateForm.keys;
    // Range(0, 2) yields 0 or 1, which maps to -1 or 1, so each middle key becomes between 1 and 3
    // degrees in either direction.
    rotateKeys[1].value = (UnityEngine.Random.Range(0, 2) * 2 - 1) * UnityEngine.Random.Range(1.0f, 3.0f);
    rotateKeys[2].value = (UnityEngine.Random.Range(0, 2) * 2 - 1) * UnityEngine.Random.Range(1.0f, 3.0f);
    // AnimationCurve.keys returns a copy, so the edited array has to be assigned back.
    _rotateForm.keys = rotateKeys;

    // Stops any running wobble so two coroutines never fight over the transform.
    if (_scaleCoroutine != null) StopCoroutine(_scaleCoroutine);
    _scaleCoroutine = StartCoroutine(DecorationDropEffect());
  }

  private System.Collections.IEnumerator DecorationDropEffect()
  {
    float time = 0f;
    float duration = 0.4f;
    AnimationCurve animCurve = _bounceForm;
    if (_layerIndex <= ZenPondDecorationManagerClass.FLOOR_LAYER)
    {
      animCurve = _dropForm;
      duration = 0.2f;
    }

    while (time < duration)
    {
      time += Time.deltaTime;

      // Maps elapsed time onto the curve's full length: for the bounce, the last key is at 1.2 and
      // the duration is 0.4, so at 0.2 s the curve is read at 0.6, giving 0.975.
      scaleX = _data.scale *animCurve.Evaluate(time * (1 / duration) * animCurve.keys[animCurve.length - 1].time);
      scaleY = _data.scale * animCurve.Evaluate(time * (1 / duration) * animCurve.keys[animCurve.length - 1].time);
      
      // Writes the angle straight to the transform, skipping the rotationDegrees setter, so the
      // stored rotation stays unchanged.
      gameObject.transform.localEulerAngles = Vector3.forward * (_data.rotationInDegrees + _rotateForm.Evaluate(time * (1 / duration) * _rotateForm.keys[_rotateForm.length - 1].time));
      yield return null;
    }
  }

  private System.Collections.IEnumerator CheckWhenParticleSystemCompletes(ParticleSystem inSystem)
  {
    // Polls once per second, so a finished system can stay active for up to a second.
    while (inSystem.IsAlive())
    {
      yield return new WaitForSeconds(1.0f);
    }

    inSystem.gameObject.SetActive(false);

    yield break;
  }
}
