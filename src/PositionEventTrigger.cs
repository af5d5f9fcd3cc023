using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// "Kdyz objekt dojde na urcitou pozici, spust udalost" - bez nutnosti psat zvlastni skript pro kazdy pripad.
/// Pouziti v inspectoru: pridej komponentu na libovolny GameObject, pretahni sem sledovany objekt a nastav
/// v Events list kolik chces udalosti - kazda udalost ma vlastni X prah a smer prechodu,
/// takze se spousti JEN JEDNOU pri prekroceni prahu, ne pri kazdem framu.
///
/// POZOR: Cilovy objekt musi byt RectTransform (normalni UI prvek na Canvasu).
/// </summary>
public class PositionEventTrigger : MonoBehaviour
{
    [Tooltip("Objekt, jehoz anchoredPosition.x se sleduje - typicky ScrollText.")]
    [SerializeField] private RectTransform target;

    [SerializeField] private PositionTrigger[] events;

    [System.Serializable]
    public class PositionTrigger
    {
        public float triggerX;
        [Tooltip("TRUE = spusti se, kdyz X roste a prekroci triggerX. FALSE = kdyz X klesa a podkroci triggerX (typicky pro scroll doleva, zaporny Scroll Speed).")]
        public bool triggerWhenRising;
        public UnityEvent onTrigger;
        [Tooltip("Jen pro prehlednost v Inspectoru.")]
        public string label = "";
    }

    private float[] _lastX;

    private void OnEnable() => _lastX = null;   // pri novem zapnuti se vychozi hodnota nastavi znovu od aktualni pozice, ne od stare hodnoty.

    private void Update()
    {
        if (target == null || events == null || events.Length == 0) return;

        float x = target.anchoredPosition.x;

        // On the first frame, or after the events array changes size, the position is only
        // recorded and nothing fires. An object already past a threshold at enable does not
        // trigger.
        if (_lastX == null || _lastX.Length != events.Length)
        {
            _lastX = new float[events.Length];
            for (int i = 0; i < events.Length; i++) _lastX[i] = x;
            return;
        }

        for (int i = 0; i < events.Length; i++)
        {
            var e = events[i];
            // The previous-side test is inclusive. With triggerX 0, moving from exactly 0 to 5
            // still counts as rising.
            bool crossedUp = _lastX[i] <= e.triggerX && x > e.triggerX;
            bool crossedDown = _lastX[i] >= e.triggerX && x < e.triggerX;

            if ((e.triggerWhenRising && crossedUp) || (!e.triggerWhenRising && crossedDown))
                e.onTrigger?.Invoke();

            // The position is stored every frame. A jump across the threshold fires once, and
            // crossing back and over again fires again.
            _lastX[i] = x;
        }
    }
}
