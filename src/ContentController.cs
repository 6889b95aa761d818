/*
 * Runs a one-time cleanup of saved coloring images when PlayerPrefs has no API_VERSION yet.
 * Specific PNG files in three collection folders under persistent data are deleted or renamed, and
 * then the current API version is stored. On later launches the object just deactivates itself.
 */
using UnityEngine;

public class ContentController : MonoBehaviour
{
    void Start()
    {
        if (PlayerPrefs.HasKey("API_VERSION"))
        {
            gameObject.SetActive(false);
        }
        else
        {
            // The cleanup runs before the version key is written, so if it throws, the key is not
            // saved and the cleanup is tried again on the next launch.
            RemoveContentAPI0();
            PlayerPrefs.SetInt("API_VERSION", GameController.Instance.API_VERSION);
        }
    }

    void RemoveContentAPI0()
    {
        string path = Application.persistentDataPath + "/SavedImages/Col_2/";
        if (System.IO.File.Exists(path + "1.png"))
        {
            System.IO.File.Delete(path + "1.png");
        }
        // The delete step frees the target name first, because File.Move fails when the
        // destination exists; for example, 6.png takes the place of the removed 1.png.
        if (System.IO.File.Exists(path + "6.png"))
        {
            System.IO.File.Move(path + "6.png", path + "1.png");
        }
        if (System.IO.File.Exists(path + "4.png"))
        {
            System.IO.File.Delete(path + "4.png");
        }
        if (System.IO.File.Exists(path + "5.png"))
        {
            System.IO.File.Move(path + "5.png", path + "4.png");
        }

        path = Application.persistentDataPath + "/SavedImages/Col_1/";
        if (System.IO.File.Exists(path + "0.png"))
        {
            System.IO.File.Delete(path + "0.png");
        }
        if (System.IO.File.Exists(path + "7.png"))
        {
            System.IO.File.Move(path + "7.png", path + "0.png");
        }
        // In Col_1, 8.png is only removed; no file is moved into its place.
        if (System.IO.File.Exists(path + "8.png"))
        {
            System.IO.File.Delete(path + "8.png");
        }

        path = Application.persistentDataPath + "/SavedImages/Col_3/";
        if (System.IO.File.Exists(path + "0.png"))
        {
            System.IO.File.Delete(path + "0.png");
        }
        if (System.IO.File.Exists(path + "8.png"))
        {
            System.IO.File.Move(path + "8.png", path + "0.png");
        }
    }
}
