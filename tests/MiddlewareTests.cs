/*
 * Tests SpruceViewInjectMiddleware against the dictionary stubs. The scene has "hero", a
 * GameObject carrying a Mover, and "bare", which has only its Transform. Providers exist for
 * facades of GameObject, Transform and Mover, plus one for Facade<string> whose FacadedType is
 * null. Each test uses Map to pair View members with scene paths, runs one hook, then checks which
 * members hold facades around which objects. xUnit builds a new instance per test, so every test
 * starts from a fresh View.
 */
using CYDAVIK.FacadeService.SpruceMVC.V1.Core;
using CYDAVIK.FacadeService.V1.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using UnityEngine;
using Xunit;

public record Facade<T>(T Target);

public class Mover : MonoBehaviour { }

public class View : IView
{
    public Facade<GameObject> Body;
    public Facade<Transform> Anchor;
    public Facade<Mover> Legs;
    public Facade<Mover> Arms { get; set; }
    public Facade<string> Unwrapped;
    public GameObject Plain;
}

public class MiddlewareTests
{
    /// <summary>
    /// _hero gets _mover in the constructor, while _bare keeps only its Transform.
    /// </summary>
    readonly GameObject _hero = new(), _bare = new();
    readonly Mover _mover;
    readonly View _view = new();
    readonly SpruceViewInjectMiddleware _middleware;

    public MiddlewareTests()
    {
        _mover = _hero.AddComponent<Mover>();
        var injector = new DictionaryViewInjector();
        injector.Scene["hero"] = _hero.transform;
        injector.Scene["bare"] = _bare.transform;
        var service = new DictionaryFacadeService();
        Register<GameObject>(service);
        Register<Transform>(service);
        Register<Mover>(service);
        // Create ignores its argument and returns a facade of "made". A null Unwrapped therefore
        // shows that this provider's result was never assigned.
        service.Providers[typeof(Facade<string>)] = new FacadeProvider(null, o => new Facade<string>("made"));
        _middleware = new SpruceViewInjectMiddleware(service, injector);
    }

    static void Register<T>(DictionaryFacadeService service) =>
        service.Providers[typeof(Facade<T>)] = new FacadeProvider(typeof(T), o => new Facade<T>((T)o));

    /// <summary>
    /// GetMember(name)[0] takes the first View member of that name and throws if there is none.
    /// Each tuple becomes one entry, keeping its order and any duplicates.
    /// </summary>
    static List<MemberToReferenceMap> Map(params (string Member, string Path)[] entries) =>
        entries.Select(e => new MemberToReferenceMap { Member = typeof(View).GetMember(e.Member)[0], InjectReference = e.Path }).ToList();

    [Fact]
    public void FieldsGetFacadesOfTheObjectAtTheirPathInListOrder()
    {
        // Body is mapped to bare and then hero, and ends on hero, so later entries win. Anchor and
        // Legs show that the wrapped object is chosen by the facaded type: the GameObject, its
        // Transform, or its Mover.
        _middleware.OnPostViewInjection(null, _view, Map(("Body", "bare"), ("Body", "hero"), ("Anchor", "hero"), ("Legs", "hero")));

        Assert.Same(_hero, _view.Body.Target);
        Assert.Same(_hero.transform, _view.Anchor.Target);
        Assert.Same(_mover, _view.Legs.Target);
    }

    [Fact]
    public void PropertyGetsAFacade()
    {
        _middleware.OnPostViewInjection(null, _view, Map(("Arms", "hero")));

        Assert.Same(_mover, _view.Arms.Target);
    }

    [Fact]
    public void MembersWithoutObjectOrUsableProviderKeepTheirValue()
    {
        _view.Plain = _bare;

        // "nowhere" gives no Transform, so Body stays null. Unwrapped's provider has a null
        // FacadedType, and Plain has no provider, so both keep their values. Bare has no Mover,
        // yet Legs still receives a facade, whose Target is null.
        _middleware.OnPostViewInjection(null, _view, Map(("Body", "nowhere"), ("Unwrapped", "hero"), ("Plain", "hero"), ("Legs", "bare")));

        Assert.Null(_view.Body);
        Assert.Null(_view.Unwrapped);
        Assert.Same(_bare, _view.Plain);
        Assert.Null(_view.Legs.Target);
    }

    [Fact]
    public void PreViewInjectionChangesNothing()
    {
        // The pre-injection hook is expected to leave every member null.
        _middleware.OnPreViewInjection(null, _view, Map(("Body", "hero"), ("Arms", "hero")));

        Assert.Null(_view.Body);
        Assert.Null(_view.Arms);
    }
}
