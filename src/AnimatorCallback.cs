/*
 * Plays an animator state from its start and runs the caller's callback once a clip of the same
 * name has had time to finish. Play and Stop start and cancel the coroutine by its name.
 */
using UnityEngine;
using System.Collections;

public class AnimatorCallback : MonoBehaviour {
    private Animator _animator;
    private System.Action _callback;

    public void Stop()
    {
        _animator = GetComponent<Animator>();
        StopCoroutine("playAnimationAsync");
    }

    public void Play(string clipName, System.Action callback)
    {
        _animator = GetComponent<Animator>();
        _callback = callback;
        StartCoroutine("playAnimationAsync", clipName);
    }

    IEnumerator playAnimationAsync(string clipName)
    {

        if (_animator != null)
        {
            _animator.Play(clipName, -1, 0);

            float playTime = 0.0f;

            // The clip length is looked up by name; with no match playTime stays 0 and the
            // callback runs without a wait.
            for (int i = 0; i < _animator.runtimeAnimatorController.animationClips.Length; ++i)
            {
                if (_animator.runtimeAnimatorController.animationClips[i].name == clipName)
                {
                    playTime = _animator.runtimeAnimatorController.animationClips[i].length;
                    break;
                }
            }

            yield return new WaitForSeconds(playTime);
            _callback();
        }
    }
   
   
}
