// Stands in for the Unity engine: camera, renderers, animator and particle system as plain data; nothing is drawn or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An orthographic camera looking along +z; Camera.main is made when the code first asks for it, as a scene would hold one.</summary>
	public sealed class Camera : Behaviour
	{
		private const float OrthographicSize = 5f;

		private static Camera _main;

		public static Camera main
		{
			get
			{
				if (_main == null || !_main.isActiveAndEnabled)
				{
					GameObject cameraObject = new GameObject("Main Camera");
					cameraObject.transform.position = new Vector3(0f, 0f, -10f);
					_main = cameraObject.AddComponent<Camera>();
				}
				return _main;
			}
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		/// <summary>Screen pixels (origin bottom left) to world space, z being the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = OrthographicSize;
			float halfWidth = pixelHeight == 0 ? 0f : halfHeight * pixelWidth / pixelHeight;
			float x = pixelWidth == 0 ? 0f : (position.x / pixelWidth * 2f - 1f) * halfWidth;
			float y = pixelHeight == 0 ? 0f : (position.y / pixelHeight * 2f - 1f) * halfHeight;
			return transform.position + transform.rotation * new Vector3(x, y, position.z);
		}
	}

	public class Renderer : Component
	{
		private Material _sharedMaterial;
		private bool _hasOwnMaterial;

		/// <summary>The renderer's material; the prefab's art is missing here, so a blank one stands in.</summary>
		public Material sharedMaterial
		{
			get
			{
				if ((object)_sharedMaterial == null)
				{
					_sharedMaterial = new Material();
					_sharedMaterial.name = "Default-Material";
				}
				return _sharedMaterial;
			}
			set
			{
				_sharedMaterial = value;
				_hasOwnMaterial = false;
			}
		}

		/// <summary>A copy of the shared material made for this renderer on first use, as Unity does.</summary>
		public Material material
		{
			get
			{
				if (!_hasOwnMaterial)
				{
					Material shared = sharedMaterial;
					_sharedMaterial = shared == null ? new Material() : new Material(shared);
					_sharedMaterial.name = (shared == null ? "Default-Material" : shared.name) + " (Instance)";
					_hasOwnMaterial = true;
				}
				return _sharedMaterial;
			}
			set
			{
				_sharedMaterial = value;
				_hasOwnMaterial = true;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		private Sprite _sprite;
		private Color _color = Color.white;

		public Sprite sprite
		{
			get { return _sprite; }
			set { _sprite = value; }
		}

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}
	}

	public sealed class SkinnedMeshRenderer : Renderer
	{
	}

	public sealed class ParticleSystemRenderer : Renderer
	{
	}

	/// <summary>Keeps the parameters set on it; no animation is played.</summary>
	public sealed class Animator : Behaviour
	{
		private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

		public void SetInteger(string name, int value)
		{
			_integers[name] = value;
		}
	}

	/// <summary>
	/// Nothing is simulated: the particles are those set with SetParticles, the modules plain
	/// settings; read before any are set, the system has emitted maxParticles at its position, as a
	/// playing one has by then. A system is alive while it holds particles.
	/// </summary>
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		private readonly List<Particle> _particles = new List<Particle>();
		private int _maxParticles = 1000;
		private MinMaxCurve _startSize = new MinMaxCurve(1f);
		private float _shapeRadius = 1f;
		private bool _emitted;

		public struct Particle
		{
			public Vector3 position;
			public Color32 startColor;
			public float startSize;
		}

		public struct MinMaxCurve
		{
			public float constantMin;
			public float constantMax;

			public MinMaxCurve(float constant)
			{
				constantMin = constant;
				constantMax = constant;
			}
		}

		/// <summary>Like Unity's modules, a copy still writes through to its system.</summary>
		public struct MainModule
		{
			private readonly ParticleSystem _system;

			internal MainModule(ParticleSystem inSystem)
			{
				_system = inSystem;
			}

			public int maxParticles
			{
				get { return _system._maxParticles; }
				set { _system._maxParticles = value; }
			}

			public MinMaxCurve startSize
			{
				get { return _system._startSize; }
				set { _system._startSize = value; }
			}
		}

		public struct ShapeModule
		{
			private readonly ParticleSystem _system;

			internal ShapeModule(ParticleSystem inSystem)
			{
				_system = inSystem;
			}

			public float radius
			{
				get { return _system._shapeRadius; }
				set { _system._shapeRadius = value; }
			}
		}

		public MainModule main
		{
			get { return new MainModule(this); }
		}

		public ShapeModule shape
		{
			get { return new ShapeModule(this); }
		}

		public bool IsAlive()
		{
			return _particles.Count > 0;
		}

		/// <summary>Copies the live particles into the array and answers how many there are.</summary>
		public int GetParticles(Particle[] particles)
		{
			while (!_emitted && _particles.Count < _maxParticles)
			{
				_particles.Add(new Particle { position = transform.position, startSize = _startSize.constantMax });
			}
			_emitted = true;
			int count = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, count);
			return count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			_emitted = true;
			_particles.Clear();
			for (int i = 0; i < size && i < particles.Length && i < _maxParticles; i++)
			{
				_particles.Add(particles[i]);
			}
		}
	}
}
