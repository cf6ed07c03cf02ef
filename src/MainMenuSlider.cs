/*
 * Lays out a vertical list of menu entries. Each visible entry moves to the slot of its rank among
 * the visible entries, hidden entries are pushed sideways, and the background's y scale grows with
 * the visible count. Hiding by name triggers a new layout, and a separate badge shows an alert
 * count.
 */
using UnityEngine;

public class MainMenuSlider : MonoBehaviour
{
    public MenuElement[] _MenuElements;
    public float _YScaleMultiplier;
    public Transform _BackgroundObject;

    public GameObject _MainMenuIndicator;
    public UILabel _MainMenuIndicatorCount;


    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < _MenuElements.Length; i++)
        {
            // ResetPositions marks every entry visible before the first layout.
            _MenuElements[i].ResetPositions();
        }
        AdjustScalesAndPositions();
    }

    public void AdjustScalesAndPositions()
    {
        int activeMenuElements = 0;
        for (int i = 0; i < _MenuElements.Length; i++)
        {
            if (!_MenuElements[i].pIsHidden)
            {
                activeMenuElements += 1;
                // An entry takes the _Position stored on the element at index visibleCount-1, so
                // visible entries pack into the first slots. With entry 1 hidden, entry 2 moves to
                // entry 1's slot and entry 3 to entry 2's slot. Hidden entries keep the offset
                // that Hide gave them.
                _MenuElements[i]._Object.transform.localPosition = _MenuElements[activeMenuElements - 1]._Position;
            }
        }

        // Zero visible entries count as one, so the background never scales to zero height.
        if (activeMenuElements <= 0)
        {
            activeMenuElements = 1;
        }

        float yScale = _YScaleMultiplier;
        // Four or fewer entries add 10 to the scale per entry. With a multiplier of 20, three
        // entries give 30*3=90 and five give 20*5=100.
        if (activeMenuElements <= 4)
        {
            yScale += 10;
        }
        _BackgroundObject.localScale = new Vector3(_BackgroundObject.localScale.x, yScale * activeMenuElements, _BackgroundObject.localScale.z);
    }

    #region MainMenu Visibility

    /// <summary>
    /// Only the first element with a matching name is toggled. An unknown name changes nothing, but
    /// the layout is still recomputed.
    /// </summary>
    public void HideMainMenuElement(string inName, bool inHide)
    {
        for (int i = 0; i < _MenuElements.Length; i++)
        {
            if (_MenuElements[i]._Name == inName)
            {
                _MenuElements[i].Hide(inHide);
                break;
            }
        }
        AdjustScalesAndPositions();
    }

    #endregion


    #region Alert Indicator
    public void SetIndicatorCount(int inCount)
    {
        _MainMenuIndicator.SetActive(inCount > 0);
        // The text is set even when a count of zero or less hides the badge.
        _MainMenuIndicatorCount.SetText("" + inCount);
    }
    #endregion

    #region Classes
    [System.Serializable]
    public class MenuElement
    {
        public string _Name;
        public GameObject _Object;
        public Vector3 _Position;

        private bool mIsHidden;
        public bool pIsHidden
        {
            get { return mIsHidden; }
        }
        /// <summary>
        /// A hidden entry sits 50 units along x from its own _Position, not from the packed slot.
        /// </summary>
        private Vector3 mHiddenPositionIncrement = new Vector3(50, 0, 0);

        public void Hide(bool inHide)
        {
            mIsHidden = inHide;
            if (_Object != null)
            {
                _Object.transform.localPosition = inHide ? _Position + mHiddenPositionIncrement : _Position;
            }

        }

        public void ResetPositions()
        {
            _Object.transform.localPosition = _Position;
            mIsHidden = false;
        }
    }

    #endregion
}
