/*
 * Wraps a view's injected Unity objects in facades once view injection has run.
 * OnPostViewInjection walks every member-to-reference mapping and hands each to
 * OnPostViewInjectReference. That method finds the transform at the mapping's inject path and asks
 * the facade service for a provider keyed by the member's declared type. It then picks the
 * GameObject, Transform or component that the provider wraps, builds the facade and writes it into
 * the view's field or property. The pre-injection hook leaves the reference list untouched.
 */
using System.Reflection;
using CYDAVIK.FacadeService.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.FacadeService.SpruceMVC.V1.Core
{
    public class SpruceViewInjectMiddleware : IUnityViewInjectorMiddleware
    {
        private readonly IFacadeService _facadeService;
        private readonly IUnityViewInjector _unityViewInjector;

        public SpruceViewInjectMiddleware(IFacadeService facadeService, IUnityViewInjector unityViewInjector)
        {
            _facadeService = facadeService;
            _unityViewInjector = unityViewInjector;
        }

        /// <summary>
        /// Intentionally empty: facades are built only after injection has resolved the view's
        /// references.
        /// </summary>
        public void OnPreViewInjection(IUnityMvcRequest unitySpruceRequest, IView view,
            System.Collections.Generic.List<MemberToReferenceMap> injectReferences)
        {
        }
        

        /// <summary>
        /// Handles one mapping, replacing the member's value on the view with a facade built around
        /// the Unity object found at that mapping's path.
        /// </summary>
        private void OnPostViewInjectReference(IUnityMvcRequest unityMvcRequest, IView view,
            MemberToReferenceMap referenceMap)
        {
            var viewTransform = _unityViewInjector.GetTransformAtInjectPath(unityMvcRequest, referenceMap.InjectReference,view);
            // No transform at the path means nothing to wrap, so the member keeps whatever
            // injection put there.
            if(viewTransform == null)
                return;
            

            if (referenceMap.Member is FieldInfo fieldInfo)
            {
                // The provider is looked up by the field's declared type, so only fields typed as
                // a facade the service knows get rewritten.
                var facadeProvider = _facadeService.GetFacadeProvider(fieldInfo.FieldType);
                if (facadeProvider != null && facadeProvider.FacadedType != null)
                {
                    object facadedObject = null;

                    if (facadeProvider.FacadedType == typeof(GameObject))
                    {
                        facadedObject = viewTransform.gameObject;
                    }

                    if (facadeProvider.FacadedType == typeof(Transform))
                    {
                        facadedObject = viewTransform;
                    }

                    // Transform is itself a Component, so a Transform provider also reaches this
                    // branch; GetComponent then returns the same transform. A missing component
                    // yields null.
                    if (typeof(Component).IsAssignableFrom(facadeProvider.FacadedType) ||
                        typeof(MonoBehaviour).IsAssignableFrom(facadeProvider.FacadedType))
                    {
                        facadedObject = viewTransform.GetComponent(facadeProvider.FacadedType);
                    }

                    // Create receives null when FacadedType matches none of the three branches or
                    // no component was found.
                    var facade = facadeProvider.Create(facadedObject);
                    
                    fieldInfo.SetValue(view, facade);
                }
            }

            // Same selection as the field branch, but keyed by PropertyType and written through
            // the property setter.
            if (referenceMap.Member is PropertyInfo propertyInfo)
            {
                var facadeProvider = _facadeService.GetFacadeProvider(propertyInfo.PropertyType);
                if (facadeProvider != null && facadeProvider.FacadedType != null)
                {
                    object facadedObject = null;

                    if (facadeProvider.FacadedType == typeof(GameObject))
                    {
                        facadedObject = viewTransform.gameObject;
                    }

                    if (facadeProvider.FacadedType == typeof(Transform))
                    {
                        facadedObject = viewTransform;
                    }

                    if (typeof(Component).IsAssignableFrom(facadeProvider.FacadedType) ||
                        typeof(MonoBehaviour).IsAssignableFrom(facadeProvider.FacadedType))
                    {
                        facadedObject = viewTransform.GetComponent(facadeProvider.FacadedType);
                    }

                    var facade = facadeProvider.Create(facadedObject);
                    
                    propertyInfo.SetValue(view, facade, null);
                }
            }
        }
        
        /// <summary>
        /// Called after injection; mappings are processed in list order, each independently.
        /// </summary>
        public void OnPostViewInjection(IUnityMvcRequest unitySpruceRequest, IView view, System.Collections.Generic.List<MemberToReferenceMap> injectReferences)
        {
            foreach (var mapping in injectReferences)
            {
                OnPostViewInjectReference(unitySpruceRequest,view,mapping);
            }
        }
        
    }
}
