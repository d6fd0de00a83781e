/*
 * Zenject installer that registers the scene's ServerConfig and the launcher's services and
 * controllers as single instances, so every [Inject] field gets the same object of each type.
 */
using Controllers;
using SyneLix;
using UnityEngine;
using Views;
using Zenject;

namespace DI.Installers
{
    public class MainInstaller : MonoInstaller
    {
        [SerializeField] private ServerConfig _serverConfig;
        [SerializeField] private MainView _mainView;
        [SerializeField] private UpdateView _updateView;
        
        public override void InstallBindings()
        {
            Container.BindInstance(_serverConfig).AsSingle();
            // BindInterfacesAndSelfTo also exposes IInitializable, which is how
            // CheckingController.Initialize gets called.
            Container.BindInterfacesAndSelfTo<Repository>().AsSingle();
            Container.BindInterfacesAndSelfTo<AppService>().AsSingle();
            Container.BindInterfacesAndSelfTo<CheckingController>().AsSingle();
            // The two scene views are supplied as extra arguments for UpdateController's
            // injection.
            Container.BindInterfacesAndSelfTo<UpdateController>().AsSingle().WithArguments(_mainView, _updateView);
            Container.BindInterfacesAndSelfTo<LaunchController>().AsSingle();
        }
    }
}
