/*
 * Shows one VKUser's first name and avatar in a list slot, keeps its id and index, and passes
 * invite clicks and the toggle state to that user.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Card : MonoBehaviour
{
    public int index,Id;
    public Text FirstName;
    public Image AvatarImage;
    VKUser user;
    public Button InviteButton;

    /// <summary>
    /// Call only after SetVariables, because that is where user is assigned.
    /// </summary>
    public void SetUserReadyToInvite(bool toggleValue)
    {
        user.ReadyForInvite = toggleValue;
    }

    public void SetVariables(VKUser user,int _idx,Action buttonAction = null)
    {
        this.user = user;
        Id = user.id;
        index = _idx;
        FirstName.text = user.first_name;
        AvatarImage.sprite = user.PhotoImage;
        InviteButton.onClick.AddListener(()=> { if (buttonAction != null) buttonAction(); });
    }
}
