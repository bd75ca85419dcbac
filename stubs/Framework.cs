// Stand-ins for the MVC framework and the facade service: the members that the middleware, example
// and tests call, and plain implementations of what the framework would hand in.
using System;
using System.Collections.Generic;
using System.Reflection;
using CYDAVIK.FacadeService.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.SpruceMVC.Interfaces
{
    public interface IView { }
}

namespace CYDAVIK.SpruceMVC.Unity.Interfaces
{
    public interface IUnityMvcRequest { }

    public interface IUnityViewInjector
    {
        Transform GetTransformAtInjectPath(IUnityMvcRequest request, string injectPath, IView view);
    }

    public interface IUnityViewInjectorMiddleware
    {
        void OnPreViewInjection(IUnityMvcRequest request, IView view, List<MemberToReferenceMap> injectReferences);
        void OnPostViewInjection(IUnityMvcRequest request, IView view, List<MemberToReferenceMap> injectReferences);
    }
}

namespace CYDAVIK.SpruceMVC.Unity.Core.Injection
{
    public class MemberToReferenceMap
    {
        public MemberInfo Member { get; set; }
        public string InjectReference { get; set; }
    }

    public class DictionaryViewInjector : IUnityViewInjector
    {
        public Dictionary<string, Transform> Scene { get; } = new();

        public Transform GetTransformAtInjectPath(IUnityMvcRequest request, string injectPath, IView view) =>
            Scene.GetValueOrDefault(injectPath);
    }
}

namespace CYDAVIK.FacadeService.V1.Interfaces
{
    public interface IFacadeProvider
    {
        Type FacadedType { get; }
        object Create(object facadedObject);
    }

    public interface IFacadeService
    {
        IFacadeProvider GetFacadeProvider(Type facadeType);
    }
}

namespace CYDAVIK.FacadeService.V1.Core
{
    public class FacadeProvider(Type facadedType, Func<object, object> create) : IFacadeProvider
    {
        public Type FacadedType => facadedType;
        public object Create(object facadedObject) => create(facadedObject);
    }

    public class DictionaryFacadeService : IFacadeService
    {
        public Dictionary<Type, IFacadeProvider> Providers { get; } = new();

        public IFacadeProvider GetFacadeProvider(Type facadeType) => Providers.GetValueOrDefault(facadeType);
    }
}
