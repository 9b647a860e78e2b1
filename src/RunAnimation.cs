/*
 * Plays a named animation once. When it finishes, this opens the daily bonus popup if the stored
 * bonus time has passed, then hides its own object.
 */
using UnityEngine;

public class RunAnimation : MonoBehaviour {

    public AnimatorCallback m_animator;
    public string m_runAnimationName;

	// Use this for initialization
	void Start () {
        if (m_animator != null) {
            m_animator.Play(m_runAnimationName, () =>
            {
                long bonusTime = 0;
                // An unparsable time leaves zero, so the popup shows.
                long.TryParse(Static.s_dailyBonusTime, out bonusTime);
                long deltaTime = bonusTime - Static.NowTime();

                if (deltaTime <= 0)
                {
                    ObjectController.Instance.m_popupDailyBonus.SetActive(true);
                }

                gameObject.SetActive(false);
            });
        }
	}
}
