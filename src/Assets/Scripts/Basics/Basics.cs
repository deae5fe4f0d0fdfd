using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour {

    // Public vars
    public Transform cubeA; // Assigned in inspector
    public Transform cubeB; // Can be assigned in inspector or via script

    /// <summary>
    /// Both cubes move by an offset of (-2, 2, 0) from where they start, because SetRelative makes
    /// the end value relative. A loop count of -1 yoyos forever.
    /// </summary>
    void Start() {
        // Init
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Simple position tween using a shortcut
        // (also SET A LOOP + AsRelative)
        cubeA
            .DOMove(new Vector3(-2, 2, 0), 1)
            .SetRelative() // <- sets as relative
            .SetLoops(-1, LoopType.Yoyo);

        // Same type of tween as the above one, but written differently
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
            .SetRelative() // <- sets as relative
            .SetLoops(-1, LoopType.Yoyo);
    }
}
