using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Engine (stand-in) ma jeden staticky svet - testy bezi po jednom.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Prazdna scena s Canvasem 1920x1080 pro kazdy test; log enginu se zachytava.</summary>
public abstract class DemoTest : IDisposable
{
    private readonly TextWriter _stdout = Console.Out;
    private readonly StringWriter _log = new StringWriter();
    protected readonly Transform Canvas;

    protected DemoTest()
    {
        Engine.Reset();
        Console.SetOut(_log);
        Canvas = Scene.CreateCanvas();
    }

    protected string Log => _log.ToString();

    public void Dispose() => Console.SetOut(_stdout);

    /// <summary>Neaktivni objekt pod Canvasem s komponentou T (a dalsimi).</summary>
    protected T Create<T>(params Type[] with) where T : Component
    {
        var types = new List<Type>(with) { typeof(T) };
        return Scene.Create(typeof(T).Name, Canvas, types.ToArray()).GetComponent<T>();
    }

    /// <summary>Nastavi serializovana pole a zapne objekt (Awake, OnEnable) - jako nahrani sceny.</summary>
    protected static T Load<T>(T component, params (string field, object value)[] fields) where T : Component
    {
        foreach (var (field, value) in fields) Engine.Set(component, field, value);
        component.gameObject.SetActive(true);
        return component;
    }

    protected static RectTransform RectOf(Component c) => (RectTransform)c.transform;

    protected static void Near(double expected, double actual, double tolerance = 0.01) =>
        Assert.True(Math.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");

    protected static void Near(Color expected, Color actual)
    {
        Near(expected.r, actual.r);
        Near(expected.g, actual.g);
        Near(expected.b, actual.b);
        Near(expected.a, actual.a);
    }
}
