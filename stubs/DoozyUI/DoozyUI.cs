// Stand-in for the DoozyUI plug-in: UI elements that show and hide, buttons, game events to their
// listeners, pause and sound. No animation runs; each change is printed. A plain replacement written
// for this project from the way the game calls it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    public static class UIManager
    {
        public static bool gamePaused { get; private set; }
        public static bool isSoundOn { get; private set; } = true;

        internal static void Reset()
        {
            gamePaused = false;
            isSoundOn = true;
        }

        static IEnumerable<T> All<T>() where T : Component
        {
            foreach (var component in Host.components.ToArray())
                if (component is T found && !found.destroyed)
                    yield return found;
        }

        /// <summary>
        /// Shows every element of that name, also those whose objects are inactive.
        /// </summary>
        public static void ShowUiElement(string elementName)
        {
            foreach (var element in All<UIElement>())
                if (element.elementName == elementName)
                    element.Show(false);
        }

        public static void HideUiElement(string elementName)
        {
            foreach (var element in All<UIElement>())
                if (element.elementName == elementName)
                    element.Hide(false);
        }

        /// <summary>
        /// Reaches the listeners of that name whose objects are active.
        /// </summary>
        public static void SendGameEvent(string gameEvent)
        {
            foreach (var listener in All<UITrigger>())
                if (listener.gameEvent == gameEvent && listener.gameObject.activeInHierarchy)
                    Host.Safely(listener.onTrigger);
        }

        public static void TogglePause()
        {
            gamePaused = !gamePaused;
            Time.timeScale = gamePaused ? 0 : 1;
        }

        public static void ToggleSound()
        {
            isSoundOn = !isSoundOn;
        }

        public static void ApplicationQuit()
        {
            Application.Quit();
        }
    }

    public static class UIAnimator
    {
        /// <summary>
        /// The volume a sound plays at, from the project's sound settings.
        /// </summary>
        public static Func<string, float> volume = sound => 1;

        public static void PlaySound(string soundName)
        {
            if (UIManager.isSoundOn)
                Host.Print("sound " + soundName + " at volume " + volume(soundName));
        }
    }

    public class UIElement : MonoBehaviour
    {
        public string elementName;
        public List<Action> onShow = new List<Action>();
        public List<Action> onHide = new List<Action>();

        public bool isVisible => gameObject.activeSelf;

        public void Show(bool instantAction)
        {
            if (isVisible)
                return;
            gameObject.SetActive(true);
            Host.Print("show " + elementName);
            foreach (var action in onShow)
                Host.Safely(action);
        }

        public void Hide(bool instantAction)
        {
            if (!isVisible)
                return;
            gameObject.SetActive(false);
            Host.Print("hide " + elementName);
            foreach (var action in onHide)
                Host.Safely(action);
        }
    }

    public class UIButton : MonoBehaviour
    {
        public List<Action> onClick = new List<Action>();
        public string onClickSound;

        public bool clicksEnabled { get; private set; } = true;

        public void ExecuteButtonClick()
        {
            if (!clicksEnabled)
                return;
            if (onClickSound != null)
                UIAnimator.PlaySound(onClickSound);
            foreach (var action in onClick)
                Host.Safely(action);
        }

        public void DisableButtonClicks()
        {
            clicksEnabled = false;
        }

        public void EnableButtonClicks()
        {
            clicksEnabled = true;
        }
    }

    /// <summary>
    /// A listener for a game event, set up by the scene.
    /// </summary>
    public class UITrigger : MonoBehaviour
    {
        public string gameEvent;
        public Action onTrigger;
    }
}
