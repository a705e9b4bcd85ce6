// Stand-in for Unity's UnityEngine.Playables (PlayableDirector, PlayableGraph, Playable): plain kept values so the plug-in's code runs. Not Unity's code.
namespace UnityEngine.Playables
{
    // No timeline is evaluated: time and duration are kept as set.
    public partial class PlayableDirector : Behaviour
    {
        public double time;
        public double duration;
        private double speed = 1.0;

        public PlayableGraph playableGraph
        {
            get { return new PlayableGraph(this); }
        }

        internal double Speed
        {
            get { return speed; }
            set { speed = value; }
        }
    }

    public partial struct PlayableGraph
    {
        private readonly PlayableDirector director;

        internal PlayableGraph(PlayableDirector director)
        {
            this.director = director;
        }

        public bool IsValid()
        {
            return director != null;
        }

        public Playable GetRootPlayable(int index)
        {
            return new Playable(director);
        }
    }

    public partial struct Playable
    {
        private readonly PlayableDirector director;

        internal Playable(PlayableDirector director)
        {
            this.director = director;
        }

        public void SetSpeed(double value)
        {
            if (director != null)
            {
                director.Speed = value;
            }
        }
    }
}
