// Stand-in for Zenject: installers, the container's bindings and the scene context's part, which
// makes each binding once, fills [Inject] fields, initializes, and disposes when the scene ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// In this stub only fields can take [Inject], whereas Zenject's attribute also marks
    /// constructors, methods and properties.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class InjectAttribute : Attribute
    {
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void InstallBindings(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public class Binding
    {
        internal Type Type;
        internal Type[] Contracts;
        internal object Instance;
        internal object[] Arguments = new object[0];

        /// <summary>
        /// In this stub AsSingle changes nothing, because SceneContext makes every binding once; in
        /// Zenject, a binding left without a scope is transient.
        /// </summary>
        public Binding AsSingle() => this;

        public Binding WithArguments(params object[] arguments)
        {
            Arguments = arguments;
            return this;
        }
    }

    public class DiContainer
    {
        internal readonly List<Binding> Bindings = new List<Binding>();

        public Binding BindInstance<T>(T instance) => Bind(typeof(T), instance, typeof(T));

        public Binding BindInterfacesAndSelfTo<T>() => Bind(typeof(T), null, typeof(T).GetInterfaces().Append(typeof(T)).ToArray());

        private Binding Bind(Type type, object instance, params Type[] contracts)
        {
            var binding = new Binding { Type = type, Instance = instance, Contracts = contracts };
            Bindings.Add(binding);
            return binding;
        }
    }

    /// <summary>
    /// Runs the installers and builds what they bind; disposing it disposes each IDisposable.
    /// </summary>
    public class SceneContext : IDisposable
    {
        private readonly DiContainer _container = new DiContainer();

        public SceneContext(params MonoInstaller[] installers)
        {
            foreach (var installer in installers) installer.InstallBindings(_container);
            var bindings = _container.Bindings;
            foreach (var binding in bindings.Where(b => b.Instance == null))
            {
                binding.Instance = Activator.CreateInstance(binding.Type, binding.Arguments);
            }

            foreach (var binding in bindings)
            {
                foreach (var field in binding.Type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                             .Where(f => f.IsDefined(typeof(InjectAttribute))))
                {
                    field.SetValue(binding.Instance, bindings.First(b => b.Contracts.Contains(field.FieldType)).Instance);
                }
            }

            foreach (var initializable in bindings.Select(b => b.Instance).OfType<IInitializable>()) initializable.Initialize();
        }

        public void Dispose()
        {
            foreach (var disposable in _container.Bindings.Select(b => b.Instance).OfType<IDisposable>()) disposable.Dispose();
        }
    }
}
