/*
 * Runs a scrolling picker of country balls that can be unlocked with keys. LoadCountryData, called
 * from ApplicationManager.Awake before any Update here, reads the unlock flags and the country
 * list and fills the slots from currentCountry. Each frame, Update sets the lock icon, shifts the
 * country window by one near either scroll end so scrolling never runs out, and eases a released
 * scroll back to the centre. SelectBall equips an owned ball or leads to buying one, and the
 * choice is saved in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BallManager : MonoBehaviour
{

    /// <summary>
    /// Name has its spaces removed and is the sprite path under Resources/HD_Balls; Code is the
    /// text shown in countryCodeText.
    /// </summary>
    struct CountryData
    {
        public string Name;
        public string Code;
        public CountryData(string name, string code)
        {
            Name = name;
            Code = code;
        }
    }

    /// <summary>
    /// Sprite cache keyed by country name. Add throws on an existing key, so every insert outside
    /// LoadCountryData is guarded by ContainsKey.
    /// </summary>
    private Dictionary<string, Sprite> ballSpriteDictionary = new Dictionary<string, Sprite>();

    [SerializeField]
    private Image[] ballImages;

    [SerializeField]
    private TextAsset countryCodes;
    private CountryData[] countryDataArray;
    /// <summary>
    /// List index of slot 0: slot i shows entry currentCountry + i, wrapped by Mod, and this
    /// left-edge index is what gets saved under "b".
    /// </summary>
    private int currentCountry;
    /// <summary>
    /// Highlighted slot: 2 is the centre, and it becomes 1 or 3 when the scroll is past 0.3 or 0.7.
    /// </summary>
    private int currentBallIndex = 2;

    private bool[] unlockedBalls = new bool[212];

    [SerializeField]
    private TextMeshProUGUI countryCodeText;

    [SerializeField]
    private CustomScrollRect customScrollRect;

    [SerializeField]
    private RectTransform content;

    private float offset;

    [SerializeField]
    private float speed;

    private float previousHoriPos;

    [SerializeField]
    private GameObject priceText;

    [SerializeField]
    private Image buyImage;

    [SerializeField]
    private Sprite lockSprite;

    [SerializeField]
    private Sprite unlockSprite;

    [SerializeField]
    private Button buyButton;

    [SerializeField]
    private Image purchaseballImage;

    [SerializeField]
    private Button accept;

    [SerializeField]
    private Button cancel;

    [SerializeField]
    private CanvasGroup confirmationUI;

    [SerializeField]
    private AnimationCurve curve;

    private Coroutine confirmationCR;

    [SerializeField]
    private SpriteRenderer realBall;

    [SerializeField]
    private TMP_Text keyText;

    [SerializeField]
    private Purchaser purchaser;

    private void Awake()
    {
        // The key count lives under "k" and is shown as, say, "3x".
        keyText.text = PlayerPrefs.GetInt("k", 0).ToString() + "x";
    }

    public void LoadCountryData()
    {
        // List entry 0 is marked unlocked on every load.
        PlayerPrefs.SetInt("b0", 1);
        // The jump the content makes on each wrap: 0.4 of the screen width, so a 1080-pixel-wide
        // screen gives 432.
        offset = Screen.width * 2 * 0.2f;

        for (int i = 0; i < 212; i++)
        {
            if (PlayerPrefs.GetInt("b" + i.ToString(), 0) == 1)
            {
                unlockedBalls[i] = true;
            }
            else
            {
                unlockedBalls[i] = false;
            }

        }

        // Every line, a trailing empty one included, needs a comma, or line[1] throws.
        var countryTextLines = countryCodes.text.Split('\n');
        countryDataArray = new CountryData[countryTextLines.Length];
        for (int i = 0; i < countryTextLines.Length; i++)
        {
            var line = countryTextLines[i].Split(',');
            countryDataArray[i] = new CountryData(line[0].Trim().Replace(" ", string.Empty), line[1].Trim());
        }

        // The saved value is the left-slot index, so the default 210 centres entry Mod(212,
        // length), which is entry 0 for a 212-line list.
        currentCountry = PlayerPrefs.GetInt("b", 210);
        countryCodeText.text = countryDataArray[Mod(currentCountry + 2, countryDataArray.Length)].Code;

        for (int i = 0; i < ballImages.Length; i++)
        {
            string name = countryDataArray[Mod(currentCountry + i, countryDataArray.Length)].Name;
            ballImages[i].sprite = Resources.Load<Sprite>("HD_Balls/" + name);
            // This Add is unguarded, so two slots with the same country, as in a list shorter than
            // ballImages, would throw here.
            ballSpriteDictionary.Add(name, ballImages[i].sprite);
        }
    }

    public void LoadBall()
    {
        // Adds 2 to the saved left-slot index to reach the ball that was centred when it was
        // chosen.
        var name = countryDataArray[Mod(PlayerPrefs.GetInt("b", 210) + 2, countryDataArray.Length)].Name;

        if (ballSpriteDictionary.ContainsKey(name))
        {
            realBall.sprite = ballSpriteDictionary[name];
        }
        else
        {
            realBall.sprite = Resources.Load<Sprite>("HD_Balls/" + name);
            ballSpriteDictionary.Add(name, realBall.sprite);
        }
    }

    public Sprite GetSprite(int index)
    {
        // Treats index like the saved "b" value and returns the country two places further on.
        string name = countryDataArray[Mod(index + 2, countryDataArray.Length)].Name;

        if (ballSpriteDictionary.ContainsKey(name))
        {
            return ballSpriteDictionary[name];
        }
        else
        {
            ballSpriteDictionary.Add(name, Resources.Load<Sprite>("HD_Balls/" + name));
            return Resources.Load<Sprite>("HD_Balls/" + name);
        }

    }

    private void Update()
    {
        var index = currentCountry + currentBallIndex;

        if (unlockedBalls[Mod(index, countryDataArray.Length)] == true)
        {
            // The sprite is only swapped when it differs, so priceText is toggled once per change
            // and not every frame.
            if (buyImage.sprite != unlockSprite)
            {
                buyImage.sprite = unlockSprite;
                priceText.SetActive(false);
            }
        }
        else
        {
            if (buyImage.sprite != lockSprite)
            {
                buyImage.sprite = lockSprite;
                priceText.SetActive(true);
            }
        }

        // Runs while the scroll moves or rests outside 0.49 to 0.51. Once it settles, only
        // previousHoriPos changes.
        if (customScrollRect.velocity != Vector2.zero || (customScrollRect.velocity == Vector2.zero && (customScrollRect.horizontalNormalizedPosition < 0.49f || customScrollRect.horizontalNormalizedPosition > 0.51f)))
        {
            if (customScrollRect.horizontalNormalizedPosition >= 0.9f)
            {
                // Near the right end the window advances and the content jumps back by offset, so
                // the same balls stay visible nearer the middle. For example, currentCountry 5
                // becomes 6, and slot 2 now shows entry 8, which slot 3 showed before.
                currentCountry = Mod(currentCountry + 1, countryDataArray.Length);

                for (int i = 0; i < ballImages.Length; i++)
                {
                    string name = countryDataArray[Mod(currentCountry + i, countryDataArray.Length)].Name;

                    if (!ballSpriteDictionary.ContainsKey(name))
                    {
                        ballImages[i].sprite = Resources.Load<Sprite>("HD_Balls/" + name);
                        ballSpriteDictionary.Add(name, ballImages[i].sprite);
                    }
                    else
                    {
                        ballImages[i].sprite = ballSpriteDictionary[name];
                    }
                }

                countryCodeText.text = countryDataArray[Mod(currentCountry + 2, countryDataArray.Length)].Code;
                content.anchoredPosition += new Vector2(offset, 0);
                customScrollRect.CustomSetHorizontalNormalizedPosition(new Vector2(offset, 0));
                for (int i = 0; i < ballImages.Length; i++)
                {
                    ballImages[i].GetComponentInParent<ScrollBallSize>().Update();
                }
            }
            else if (customScrollRect.horizontalNormalizedPosition <= 0.1f)
            {
                // Mod turns 0 - 1 into the last entry. The code text for this case is set by the
                // slot choice just below.
                currentCountry = Mod(currentCountry - 1, countryDataArray.Length);

                for (int i = 0; i < ballImages.Length; i++)
                {
                    string name = countryDataArray[Mod(currentCountry + i, countryDataArray.Length)].Name;
                    if (!ballSpriteDictionary.ContainsKey(name))
                    {
                        ballImages[i].sprite = Resources.Load<Sprite>("HD_Balls/" + name);
                        ballSpriteDictionary.Add(name, ballImages[i].sprite);
                    }
                    else
                    {
                        ballImages[i].sprite = ballSpriteDictionary[name];
                    }
                }
                content.anchoredPosition += new Vector2(-offset, 0);
                customScrollRect.CustomSetHorizontalNormalizedPosition(new Vector2(-offset, 0));
                for (int i = 0; i < ballImages.Length; i++)
                {
                    ballImages[i].GetComponentInParent<ScrollBallSize>().Update();
                }
            }


            // For example, a position of 0.75 picks slot 3 and the code of currentCountry + 3.
            if (customScrollRect.horizontalNormalizedPosition >= 0.7f)
            {
                currentBallIndex = 3;
                countryCodeText.text = countryDataArray[Mod(currentCountry + 3, countryDataArray.Length)].Code;
            }
            else if (customScrollRect.horizontalNormalizedPosition <= 0.3f)
            {
                currentBallIndex = 1;
                countryCodeText.text = countryDataArray[Mod(currentCountry + 1, countryDataArray.Length)].Code;
            }
            else
            {
                currentBallIndex = 2;
                countryCodeText.text = countryDataArray[Mod(currentCountry + 2, countryDataArray.Length)].Code;
            }

            if (!customScrollRect.IsDragging)
            {
                // Snapping starts only once the scroll is released and its x velocity is below 75.
                if (Mathf.Abs(customScrollRect.velocity.x) < 75)
                {
                    // A drop from above 0.8 to 0.51 or less in one frame, as the right-end wrap
                    // produces, counts as arrival: the scroll is pinned at 0.5 and stopped.
                    if (previousHoriPos > 0.8f && customScrollRect.horizontalNormalizedPosition <= 0.51f)
                    {
                        customScrollRect.horizontalNormalizedPosition = 0.5f;
                        customScrollRect.velocity = Vector2.zero;
                    }
                    else if (previousHoriPos < 0.2f && customScrollRect.horizontalNormalizedPosition >= 0.49f)
                    {
                        customScrollRect.horizontalNormalizedPosition = 0.5f;
                        customScrollRect.velocity = Vector2.zero;
                    }
                    else if (customScrollRect.horizontalNormalizedPosition >= 0.3f && customScrollRect.horizontalNormalizedPosition <= 0.49f)
                    {
                        // In a ScrollRect, negative x velocity raises the normalized position, so
                        // the bands 0.3 to 0.49 and 0.51 to 0.7 are pulled back to the centre.
                        // deltaTime * speed is the share of the gap closed per frame; speed 6 at
                        // 60 fps closes 10%.
                        customScrollRect.velocity = Vector2.Lerp(customScrollRect.velocity, new Vector2(-1000, 0), Time.deltaTime * speed);
                    }
                    else if (customScrollRect.horizontalNormalizedPosition <= 0.7f && customScrollRect.horizontalNormalizedPosition >= 0.51f)
                    {
                        customScrollRect.velocity = Vector2.Lerp(customScrollRect.velocity, new Vector2(1000, 0), Time.deltaTime * speed);
                    }

                    // The signs are reversed here, so a scroll past 0.3 or 0.7 is carried on to
                    // the 0.1 or 0.9 wrap point.
                    if (customScrollRect.horizontalNormalizedPosition < 0.3f)
                    {
                        customScrollRect.velocity = Vector2.Lerp(customScrollRect.velocity, new Vector2(1000, 0), Time.deltaTime * speed);
                    }
                    else if (customScrollRect.horizontalNormalizedPosition > 0.7f)
                    {
                        customScrollRect.velocity = Vector2.Lerp(customScrollRect.velocity, new Vector2(-1000, 0), Time.deltaTime * speed);
                    }
                }

            }

        }
        // Stored every frame so the jump test above compares against the last real position.
        previousHoriPos = customScrollRect.horizontalNormalizedPosition;
    }

    public void OpenConfirmationPanel()
    {
        StartCoroutine(OpenConfirmationPanelCR());
    }

    public IEnumerator OpenConfirmationPanelCR()
    {
        // SelectBall opens this only between 0.3 and 0.7, where Update sets the highlighted slot
        // to 2.
        purchaseballImage.sprite = ballImages[currentBallIndex].sprite;
        // All three buttons stay off during the fade, and accept and cancel return only at full
        // alpha.
        buyButton.enabled = false;
        accept.enabled = false;
        cancel.enabled = false;
        if (confirmationCR != null)
            StopCoroutine(confirmationCR);
        confirmationUI.gameObject.SetActive(true);


        confirmationCR = StartCoroutine(LerpUtils.LerpAlpha(confirmationUI, 1, 0.35f, curve));
        yield return confirmationCR;
        accept.enabled = true;
        cancel.enabled = true;
    }

    public void CloseConfirmationPanel()
    {
        StartCoroutine(CloseConfirmationPanelCR());
    }

    public IEnumerator CloseConfirmationPanelCR()
    {
        // Buy comes back at once, and accept and cancel come back after hiding, ready for the next
        // open.
        buyButton.enabled = true;
        accept.enabled = false;
        cancel.enabled = false;
        if (confirmationCR != null)
            StopCoroutine(confirmationCR);

        confirmationCR = StartCoroutine(LerpUtils.LerpAlpha(confirmationUI, 0, 0.35f, curve));
        yield return confirmationCR;
        confirmationUI.gameObject.SetActive(false);
        accept.enabled = true;
        cancel.enabled = true;
    }

    public void PurchaseBall()
    {
        // SelectBall reaches the panel only when the key count is above zero.
        PlayerPrefs.SetInt("k", PlayerPrefs.GetInt("k", 0) - 1);
        keyText.text = PlayerPrefs.GetInt("k", 0).ToString() + "x";
        realBall.sprite = ballImages[currentBallIndex].sprite;
        // Saves the left-slot index, so LoadBall's +2 finds this ball again, and the unlock uses
        // the same index.
        PlayerPrefs.SetInt("b", currentCountry);
        unlockedBalls[Mod(currentCountry + 2, countryDataArray.Length)] = true;
        PlayerPrefs.SetInt("b" + (Mod(currentCountry + 2, countryDataArray.Length)).ToString(), 1);
        CloseConfirmationPanel();
    }

    public void SelectBall()
    {
        if (customScrollRect.IsDragging == false)
        {
            if (Mathf.Abs(customScrollRect.velocity.x) < 75 && customScrollRect.horizontalNormalizedPosition < 0.7f && customScrollRect.horizontalNormalizedPosition > 0.3f)
            {
                if (unlockedBalls[Mod(currentCountry + 2, countryDataArray.Length)] == false)
                {
                    if (PlayerPrefs.GetInt("k", 0) > 0)
                    {
                        OpenConfirmationPanel();
                    }
                    else
                    {
                        // With no keys left, the sale is handed to purchaser instead.
                        purchaser.BuyConsumable();
                    }
                }
                else
                {
                    realBall.sprite = ballImages[currentBallIndex].sprite;
                    PlayerPrefs.SetInt("b", currentCountry);
                }
            }
        }
    }

    /// <summary>
    /// Keeps the result within 0..n-1: Mod(-1, 212) gives 211 and Mod(213, 212) gives 1, while an n
    /// of 0 throws DivideByZeroException.
    /// </summary>
    int Mod(int k, int n) { return ((k %= n) < 0) ? k + n : k; }
}
