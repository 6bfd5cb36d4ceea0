/*
 * A Unity component whose Start and Update do nothing. It does not implement IMessage.
 */
using UnityEngine;

public class SocialAuthenticatedMessage : MonoBehaviour
{
	void Start ()
    {
        
	}

    void Update()
    {
       
    }
}
