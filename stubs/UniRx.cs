// Stand-in for UniRx's engine bridge (UnityEngineBridge), which the npm package has only for the
// engine: the main-thread dispatcher, ObserveOnMainThread, NextFrame and binding a command to a
// button, on the engine stand-in's frame loop.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class MainThreadDispatcher
    {
        public static void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(routine);
    }

    public static partial class Observable
    {
        public static IObservable<Unit> NextFrame() => Create<Unit>(observer =>
        {
            PlayerLoop.Post(() =>
            {
                observer.OnNext(Unit.Default);
                observer.OnCompleted();
            });
            return Disposable.Empty;
        });

        public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source) => Create<T>(observer =>
            source.Subscribe(
                value => PlayerLoop.Post(() => observer.OnNext(value)),
                error => PlayerLoop.Post(() => observer.OnError(error)),
                () => PlayerLoop.Post(observer.OnCompleted)));
    }

    public static class ButtonCommandExtensions
    {
        /// <summary>
        /// A click executes the command; the button is interactable while the command can execute.
        /// </summary>
        public static IDisposable BindTo(this IReactiveCommand<Unit> command, Button button)
        {
            UnityAction click = () => command.Execute(Unit.Default);
            button.onClick.AddListener(click);
            var canExecute = command.CanExecute.Subscribe(value => button.interactable = value);
            return Disposable.Create(() =>
            {
                button.onClick.RemoveListener(click);
                canExecute.Dispose();
            });
        }
    }
}
