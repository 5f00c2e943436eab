/*
 * At start, hides the restore object and moves the holder to local x 130, keeping its y and z.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {

    public GameObject holder;
    public GameObject restore;

    void Start()
    {
        restore.SetActive(false);
        RectTransform rt = holder.GetComponent<RectTransform>();
        Vector3 p = rt.localPosition;
        p.x = 130f;
        rt.localPosition = p;
    }

}
