// Does the framework's part: a scene, facade providers, a view, the middleware run after
// injection, and a line per member saying what it holds.
using System.Reflection;
using CYDAVIK.FacadeService.SpruceMVC.V1.Core;
using CYDAVIK.FacadeService.V1.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;

// The player object carries a Mover as well as the Transform its GameObject gets on construction,
// so "Player" can yield a Mover. The wall object is bare and cannot.
var player = new GameObject();
player.AddComponent<Mover>();
var injector = new DictionaryViewInjector();
injector.Scene["Player"] = player.transform;
injector.Scene["Wall"] = new GameObject().transform;

var service = new DictionaryFacadeService();
Register<GameObject>();
Register<Transform>();
Register<Mover>();
// Providers are keyed by the facade type a view member declares. FacadedType names the wrapped
// type, and Create casts what it is handed. For example, a Facade<Transform> wraps a Transform.
void Register<T>() => service.Providers[typeof(Facade<T>)] = new FacadeProvider(typeof(T), o => new Facade<T>((T)o));

var map = new List<MemberToReferenceMap>();
// Body and Legs share the "Player" path, and Legs is a property while the others are fields.
// "Nowhere" has no Scene entry, so the injector returns null for Ghost.
foreach (var (name, path) in new[] { ("Body", "Player"), ("Anchor", "Wall"), ("Legs", "Player"), ("Ghost", "Nowhere") })
    map.Add(new() { Member = typeof(View).GetMember(name)[0], InjectReference = path });
var view = new View();
new SpruceViewInjectMiddleware(service, injector).OnPostViewInjection(null, view, map);

foreach (var entry in map)
{
    // Fields and properties need different reflection calls, and every mapped member of View is
    // one or the other.
    var value = entry.Member is FieldInfo field ? field.GetValue(view) : ((PropertyInfo)entry.Member).GetValue(view);
    // A null member prints "left as injected". Any other value prints through Facade.ToString.
    Console.WriteLine($"{entry.Member.Name} at {entry.InjectReference}: {value ?? "left as injected"}");
}

class Mover : MonoBehaviour { }

record Facade<T>(T Target)
{
    /// <summary>
    /// A null Target prints as "null" rather than throwing.
    /// </summary>
    public override string ToString() => $"Facade<{typeof(T).Name}> of {Target?.GetType().Name ?? "null"}";
}

class View : IView
{
    public Facade<GameObject> Body;
    public Facade<Transform> Anchor;
    public Facade<Mover> Legs { get; set; }
    public Facade<Mover> Ghost;
}
