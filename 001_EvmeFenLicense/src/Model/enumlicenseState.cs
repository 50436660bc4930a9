/*
 * License outcomes; Error is 0, the rest count up from 1.
 */
namespace EvmeFen.License.Model
{
    public enum enumlicenseState
    {
        Error,
        Expired,
        Trial,
        Fixed,
        Subscription,
        TrialExpired
    }

}
