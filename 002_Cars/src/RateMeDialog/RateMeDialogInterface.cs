/*
 * Contracts for a rate-me prompt: an alert reporting Declined or Rated, a launch count, stored
 * declined and rated flags, a store launcher taking a URL, a shower with a settable minimum launch
 * count and an Evaluate call, and a Show method. The serializable struct holds string keys for the
 * title, the message and three buttons.
 */
using System;
using UnityEngine;

namespace RateMeDialog
{
    public interface IRateMeAlertable
    {
        event EventHandler<EventArgs> Declined;

        event EventHandler<EventArgs> Rated;

        void Alert();
    }

    public interface ILaunchCountProvider
    {
        int LaunchCount { get; }
    }

    public interface IRateMeDetailsProvider
    {
        bool HasDeclined { get; set; }

        bool HasRated { get; set; }
    }

    public interface IStoreLauncher
    {
        void LaunchStore(string url);
    }

    public interface IRateMeDialogShower
    {
        int MinimumLaunches { set; }

        void Evaluate();
    }

    public interface IShowable
    {
        void Show();
    }

    [Serializable]
    public struct RateMeDialogStringKeyStructure
    {
        public string TitleKey;
        public string MessageKey;
        public string NoButtonKey;
        public string YesButtonKey;
        public string RemindButtonKey;
    }
}
