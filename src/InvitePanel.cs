using BelvoTix;
using UnityEngine.UI;

/// <summary>
/// Shows the player's invite code.
/// </summary>
public class InvitePanel : UIPanelBase
{
    public Text txtInviteCode;

    public void InviteInit()
    {
        txtInviteCode.text = GlobalManager.getUserData().InvitationID.ToString();
    }
}
