/*
 * Keeps score across scene loads. It tracks elapsed time since Start, sacrifices (Player adds one
 * on each death and each freeze) and multi-rescues. It shows these in UI text every frame, and
 * fills and shows the end panel when the game or bonus ends. Button handlers quit or load the
 * bonus scene, and this object survives the load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScoreKeeper : MonoBehaviour {

    public Text timeText;
    public Text endText;
    public Text multiText;
    public Button bonusButton;
    public GameObject endPanel;

    private float startTime;
    private int sacrifices;
    private int multiRescues;

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
        // A ScoreKeeper in a newly loaded scene finds the surviving one and destroys itself. The
        // first instance keeps its time and counts.
        DontDestroyOnLoad(this);
        if (FindObjectsOfType(GetType()).Length > 1) {
            Debug.LogWarning("Multiple SK found");
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // F02 formats the elapsed time with two decimals.
        timeText.text = string.Format(Elapsed().ToString("F02"));
        if (multiRescues > 0) {
            multiText.text = "Mutli: " + multiRescues;
        }
    }

    float Elapsed()
    {
        return Time.time - startTime;
    }
    
    public void AddSacrifice()
    {
        sacrifices++;
    }
    public void AddMultiRescue()
    {
        multiRescues++;
    }

    public void EndGame()
    {
        string format = "Congratulations!\r\n\r\n" +
                        "You finished the game in {0:F2} seconds.\r\n\r\n" +
                        "Deaths: {1}\r\n" +
                        "Multi-rescues: {2}\r\n\r\n" +
                        "{3}\r\n";
        string unlock = "Get 3 multi-rescues to unlock the bonus stage.";
        // Three or more multi-rescues reveal the bonus button.
        if (multiRescues >= 3) {
            unlock = "You unlocked the bonus stage!";
            bonusButton.gameObject.SetActive(true);
        }

        // A time of 83.456 shows as 83.46 through {0:F2}.
        endText.text = string.Format(format, Elapsed(), sacrifices, multiRescues, unlock);
        timeText.gameObject.SetActive(false);
        multiText.gameObject.SetActive(false);
        endPanel.SetActive(true);
    }
    public void EndBonus()
    {
        string format = "Congratulations!\r\n\r\n" + 
                        "You completed the bonus round!!\r\n";
        bonusButton.gameObject.SetActive(false);

        endText.text = format;
        timeText.gameObject.SetActive(false);
        multiText.gameObject.SetActive(false);
        endPanel.SetActive(true);
    }

    public void PressQuit()
    {
        Application.Quit();
    }

    public void PressBonus()
    {
        SceneManager.LoadScene("Bonus");
        endPanel.SetActive(false);
    }
}
