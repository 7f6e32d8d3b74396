// Small working replacement for Zenject, the dependency injection framework for Unity, which no registry serves:
// [Inject] fields and methods, instances bound as singles, a scene container that falls back on the project's,
// and contexts that run their MonoInstallers and inject every object of their scene in their Awake. A context
// is the first object of its scene, so that Awake comes before any other.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    public class DiContainer
    {
        readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        readonly DiContainer parent;

        public DiContainer(DiContainer parent = null) => this.parent = parent;

        public ConcreteBinder<T> Bind<T>() => new ConcreteBinder<T>(this);

        internal void Add(Type contract, object instance)
        {
            if (!instances.TryAdd(contract, instance))
                throw new ZenjectException("Already bound: " + contract.Name);
        }

        public object Resolve(Type contract) =>
            instances.TryGetValue(contract, out var instance) ? instance
            : parent != null ? parent.Resolve(contract)
            : throw new ZenjectException("Unable to resolve " + contract.Name);

        /// <summary>
        /// Fills [Inject] fields, then calls [Inject] methods with resolved arguments, base classes first.
        /// </summary>
        public void Inject(object target)
        {
            const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var types = new List<Type>();
            for (var type = target.GetType(); type != null; type = type.BaseType) types.Insert(0, type);
            foreach (var field in types.SelectMany(type => type.GetFields(members)).Where(field => field.IsDefined(typeof(InjectAttribute))))
                field.SetValue(target, Resolve(field.FieldType));
            foreach (var method in types.SelectMany(type => type.GetMethods(members)).Where(method => method.IsDefined(typeof(InjectAttribute))))
                method.Invoke(target, method.GetParameters().Select(parameter => Resolve(parameter.ParameterType)).ToArray());
        }
    }

    public class ConcreteBinder<T>
    {
        readonly DiContainer container;
        T instance;

        internal ConcreteBinder(DiContainer container) => this.container = container;

        public ConcreteBinder<T> FromInstance(T instance)
        {
            this.instance = instance;
            return this;
        }

        public void AsSingle() => container.Add(typeof(T), instance);
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        protected DiContainer Container { get; private set; }

        public abstract void InstallBindings();

        internal void Install(DiContainer container)
        {
            Container = container;
            InstallBindings();
        }
    }

    public abstract class Context : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        public DiContainer Container { get; private set; }

        protected void Install(DiContainer parent)
        {
            Container = new DiContainer(parent);
            foreach (var installer in Installers) installer.Install(Container);
            foreach (var root in gameObject.scene.GetRootGameObjects())
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                    Container.Inject(behaviour);
        }
    }

    public class ProjectContext : Context
    {
        public static ProjectContext Instance { get; private set; }

        void Awake()
        {
            Instance = this;
            Install(null);
        }
    }

    public class SceneContext : Context
    {
        void Awake() => Install(ProjectContext.Instance.Container);
    }
}
