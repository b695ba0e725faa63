/*
 * Slides in an on-screen character offering a rewarded video and slides it out again. Every 10
 * seconds, starting 10 seconds after Start, CheckRewardCharacterState shows it only if it is
 * hidden, play is running, the timer has reached 100, it was never closed, the target gem count is
 * at most 150 and AdmostController reports ready.
 */
using UnityEngine;
using DG.Tweening;

public class RewardVideoController : MonoBehaviour {

    public bool isActive;
    bool later;

    public Transform character;
    private Transform closeButton;

    float rewardVideoTimer;

	void Start () {
        closeButton = character.Find("CloseButton");
        InvokeRepeating("CheckRewardCharacterState", 10, 10);
    }
	
    public void SetRewardCharacterState(bool _isActive)
    {
        isActive = _isActive;
        if (isActive)
        {
            character.DOKill();
            character.transform.localScale = Vector3.one;
            character.DOScale(Vector2.one * 1.05f, 0.6f).SetLoops(-1, LoopType.Yoyo);
            character.transform.GetComponent<RectTransform>().DOAnchorPosX(0, 1).OnComplete(delegate() {
                closeButton.DOKill();
                closeButton.localScale = Vector3.zero;
                closeButton.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutBack);
            });
        }
        else
        {
            character.DOKill();
            character.transform.GetComponent<RectTransform>().DOAnchorPosX(-200, 1f).SetEase(Ease.Linear);
            closeButton.DOKill();
            closeButton.localScale = Vector3.one;
            closeButton.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear);
        }

    }

    public void CloseRewardCharacter()
    {
        // Nothing here clears this flag, so after a close this object does not offer the character
        // again.
        later = true;
        SetRewardCharacterState(false);
    }

    public void CheckRewardCharacterState()
    {
        if (isActive || !PatternController.gamePlay || rewardVideoTimer < 100 || later) return;
        
        Debug.Log("CheckRewardCharacterState");

        if (GameController.instance.targetGemCount <= 150 && AdmostController.instance.isReady(true))
        {
            SetRewardCharacterState(true);
        }
    }

    public void WatchRewardVideo()
    {
        // Starting from -120 the timer needs 220 more seconds to reach 100, which delays the next
        // offer.
        rewardVideoTimer = -120;

        Debug.Log("Watch Reward Video");
        AdmostController.instance.ShowRewardedVideo();
    }

    public void GetRewardVideoCoins()
    {
        SetRewardCharacterState(false);
        GameObject.FindWithTag("MainCamera").GetComponent<GameController>().AddGem(100, 0);
    }

    void FixedUpdate () {
        // Inside FixedUpdate, Time.deltaTime gives the fixed step, so the timer counts seconds of
        // physics time.
        rewardVideoTimer += Time.deltaTime;
    }
}
