/*
 * Parameterless callback types, plus roll and auction types that also take a JobQueueComplete; the
 * auction type also takes an ID and a money amount.
 */
namespace GARTAREN.Eleven.Monopoly
{
    public delegate void JobQueueComplete();
    public delegate void AnimateComplete();
    public delegate void VFXComplete();
    public delegate void DecisionComplete();
    public delegate void OnPhotoDownloaded();
    public delegate void RollAnimationComplete(JobQueueComplete OnJobComplete);
    public delegate void AuctionComplete(JobQueueComplete OnJobComplete, int ID, int money);
}
