// Stand-in for NGUI (not available here): UIWidget/UILabel/UISprite as plain components holding the color, text and fill amount the scripts set.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    [SerializeField] Color mColor = Color.white;
    public Color color { get { return mColor; } set { mColor = value; } }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

public class UISprite : UIWidget
{
    [SerializeField] float mFillAmount = 1f;
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}
