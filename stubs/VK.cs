// Stand-in for the VK social SDK: VKManager and VKUser; VK sign-in is not available here.
using UnityEngine;

public class VKManager : MonoBehaviour
{
    public void Initialize()
    {
        Debug.Log("VK sign-in is not available here");
    }
}

public class VKUser
{
    public int id;
    public string first_name;
    public Sprite PhotoImage;
    public bool ReadyForInvite;
}
