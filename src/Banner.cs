/*
 * Activates the assigned banner object during Awake, before any Start runs.
 */
using UnityEngine;

public class Banner : MonoBehaviour {

    public GameObject banner;

    void Awake(){
        ActivateBanner();
    }

    void ActivateBanner()
    {
        banner.SetActive(true);
    }

}
