/*
 * When an object tagged "Blob" enters this 2D trigger, it shows the particles, fades out the line,
 * disables its own collider so the trigger fires once, and shows the new-record message.
 */
using UnityEngine;

public class HeightRecord : MonoBehaviour
{
	public GameObject particles;
    public Animation line;

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (other.tag != "Blob") return;
		if(particles != null) particles.SetActive(true);
        if(line != null)line.Play("FadeOut");
        GetComponent<Collider2D>().enabled = false;
        GameManager.Instance.interfaceReference.ShowOnScreenMessage(MainInterfaceManager.MessageType.NewRecord);
    }
}
