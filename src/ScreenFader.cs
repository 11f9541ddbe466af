/*
 * Fades the attached Image to opaque over 1.1 seconds, then runs the caller's callback and
 * switches the level background while the screen is covered. It then fades back out and
 * deactivates the object.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Rush.Managers;

public class ScreenFader : MonoBehaviour
{
    private const float Duration = 1.1f;
    private Image _image;

    public void SwitchScreen(Action FadeInCallback, bool isBonus)
    {
        gameObject.SetActive(true);

        InitImage();

        Sequence sequence = DOTween.Sequence();

        sequence.Append(_image.DOFade(1f, Duration).OnComplete(() =>
        {
            FadeInCallback();
            ThemeManager.Instance.ChangeLevelBackgroundColor(isBonus);
        }));

        sequence.Append(_image.DOFade(0f, Duration).OnComplete(() => gameObject.SetActive(false)));
    }

    private void InitImage()
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }
    }
}
