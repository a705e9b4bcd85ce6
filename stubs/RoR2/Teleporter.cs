// Stand-in for the game's RoR2 API (the teleporter as something a player interacts with): plain behaviour so the plug-in's code runs. Not the game's code.
namespace RoR2
{
    // An idle teleporter can be used; using it starts the charge.
    public partial class TeleporterInteraction : IInteractable
    {
        public string GetContextString(Interactor activator)
        {
            return "";
        }

        public Interactability GetInteractability(Interactor activator)
        {
            return isIdle ? Interactability.Available : Interactability.Disabled;
        }

        public void OnInteractionBegin(Interactor activator)
        {
            if (isIdle)
            {
                BeginCharging();
            }
        }

        public bool ShouldIgnoreSpherecastForInteractibility(Interactor activator)
        {
            return false;
        }

        public bool ShouldShowOnScanner()
        {
            return true;
        }

        public bool ShouldProximityHighlight()
        {
            return true;
        }
    }
}
