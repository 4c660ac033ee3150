/*
 * In edit mode and play mode alike, removes every existing child and adds a fresh instance of
 * prefab at the local origin with unit scale. It then copies the instance's size onto this object,
 * so both this object and the prefab root must be RectTransforms.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NestedPrefabScript : MonoBehaviour {

    public GameObject prefab;

    private GameObject instance;

    void Awake() {
        // Iterates backwards because DestroyImmediate removes a child at once and shifts the
        // indexes of later ones.
        for ( int i = transform.childCount - 1; i >= 0; i -- ) {
            DestroyAll( transform.GetChild( i ) );
        }
        instance = Instantiate( prefab );
        instance.transform.SetParent( transform );
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        ( transform as RectTransform ).sizeDelta = ( instance.transform as RectTransform ).sizeDelta;
    }

    private void DestroyAll( Transform transform ) {
        for ( int i = 0; i < transform.childCount; i ++ ) {
            DestroyAll( transform.GetChild( i ) );
        }
        transform.gameObject.SetActive( false );
        DestroyImmediate( transform.gameObject );
    }

    private void SetHideFlags( Transform transform ) {
        transform.gameObject.hideFlags = HideFlags.DontSaveInEditor;
        for ( int i = 0; i < transform.childCount; i ++ ) {
            SetHideFlags( transform.GetChild( i ) );
        }

    }
}
