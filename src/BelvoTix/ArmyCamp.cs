namespace BelvoTix
{
    /// <summary>
    /// RED is the free-for-all camp: every unit is an enemy of every other.
    /// </summary>
    public class ArmyCamp
    {
        public const RangerNet.Camp RED = RangerNet.Camp.PC;
    }
}
