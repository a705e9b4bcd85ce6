// Stand-in for Unity's ParticleSystem and its module structs: plain kept values so the plug-in's code runs. Not Unity's code.
namespace UnityEngine
{
    public enum ParticleSystemRenderMode
    {
        Billboard,
        Stretch,
        HorizontalBillboard,
        VerticalBillboard,
        Mesh,
        None
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy,
        Local,
        Shape
    }

    /// <summary>
    /// These members are numbered 0 to 6 in order. Unity's enum has more shapes between them (Cone
    /// is 4 there), so integer values do not match Unity's.
    /// </summary>
    public enum ParticleSystemShapeType
    {
        Sphere,
        Hemisphere,
        Cone,
        Box,
        Mesh,
        Circle,
        Edge
    }

    public partial class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public Material trailMaterial;
    }

    // Module settings are plain value fields on the system (so Instantiate copies them); the module
    // structs read and write them through their system, as in Unity.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem : Component
    {
        private bool mainLoop = true;
        private float mainSimulationSpeed = 1f;
        private MinMaxCurve mainStartLifetime = new MinMaxCurve(5f);
        private MinMaxCurve mainStartSize = new MinMaxCurve(1f);
        private int mainMaxParticles = 1000;
        private ParticleSystemScalingMode mainScalingMode = ParticleSystemScalingMode.Local;
        private MinMaxCurve emissionRateOverTime = new MinMaxCurve(10f);
        private bool shapeEnabled = true;
        private ParticleSystemShapeType shapeShapeType = ParticleSystemShapeType.Cone;
        private float shapeAngle = 25f;
        private float shapeRadius = 1f;
        private int emittedCount;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        // Nothing is simulated: emitted particles are only counted.
        public void Emit(EmitParams emitParams, int count)
        {
            // emitParams is not read and no particle exists afterwards. Unity spawns count
            // particles with those overrides.
            emittedCount += count;
        }

        public partial struct EmitParams
        {
            public Vector3 position;
            public Vector3 velocity;
            public float startSize;
            public float startLifetime;
        }

        public partial struct MinMaxCurve
        {
            /// <summary>
            /// Only two constants are kept. Unity's MinMaxCurve also has a mode and curves, which
            /// this stub lacks.
            /// </summary>
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max)
            {
                constantMin = min;
                constantMax = max;
            }

            public float constant
            {
                get { return constantMax; }
                set
                {
                    constantMin = value;
                    constantMax = value;
                }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public partial struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool loop
            {
                get { return system.mainLoop; }
                set { system.mainLoop = value; }
            }

            public float simulationSpeed
            {
                get { return system.mainSimulationSpeed; }
                set { system.mainSimulationSpeed = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return system.mainStartLifetime; }
                set { system.mainStartLifetime = value; }
            }

            public MinMaxCurve startSize
            {
                get { return system.mainStartSize; }
                set { system.mainStartSize = value; }
            }

            public int maxParticles
            {
                get { return system.mainMaxParticles; }
                set { system.mainMaxParticles = value; }
            }

            public ParticleSystemScalingMode scalingMode
            {
                get { return system.mainScalingMode; }
                set { system.mainScalingMode = value; }
            }
        }

        public partial struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return system.emissionRateOverTime; }
                set { system.emissionRateOverTime = value; }
            }
        }

        public partial struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.shapeEnabled; }
                set { system.shapeEnabled = value; }
            }

            public ParticleSystemShapeType shapeType
            {
                get { return system.shapeShapeType; }
                set { system.shapeShapeType = value; }
            }

            public float angle
            {
                get { return system.shapeAngle; }
                set { system.shapeAngle = value; }
            }

            public float radius
            {
                get { return system.shapeRadius; }
                set { system.shapeRadius = value; }
            }
        }
    }
}
