/*
 * Renders a building's model into its own render texture, giving each preview a camera rig that
 * sees only one layer taken from a shared static pool of ten names. The constructor claims a layer
 * name, loads the rig and model, and puts the model on that layer. Disposal releases both objects,
 * returns the name to the pool and destroys the texture. When the pool is empty, every field stays
 * null and GetRenderTexture returns null.
 */
using System.Collections.Generic;
using Mineria;
using Mineria.Data;
using UnityEngine;

public sealed class CharacterPreview : DisposableObject {
    private RenderTexture _rt;

    private Camera _cam;

    private GameObject _agentOrTarget;

    private GameObject _rig;

    private string _layer;

    public CharacterPreview(BuildingDefinition definition, int rtWidth, int rtHeight) {
        this._layer = _GetNewID();
        if (!string.IsNullOrEmpty(_layer)) {
            this._rig = PrefabUtils.LoadInstance("test_character_camera_rig");
            this._cam = this._rig.GetChild<Camera>("test_character_camera");
            // The float cast avoids integer division: 256 by 128 gives an aspect of 2.0.
            this._cam.aspect = rtWidth / (float) rtHeight;
            this._rt = new RenderTexture(rtWidth, rtHeight, 16);
            this._cam.targetTexture = this._rt;
            // A one-bit mask, so this camera draws only objects on this preview's layer.
            this._cam.cullingMask = 1 << LayerMask.NameToLayer(this._layer);
            // Any other tile size keeps the rig's own orthographic size.
            switch (definition.Model.TileSize) {
                case 8:
                    this._cam.orthographicSize = 1.0f;
                    break;
                case 6:
                    this._cam.orthographicSize = 0.8f;
                    break;
                case 4:
                    this._cam.orthographicSize = 0.6f;
                    break;
            }

            this._agentOrTarget = PrefabUtils.LoadInstance(definition.Display.hus);
            this._agentOrTarget.transform.parent = this._rig.transform;
            this._agentOrTarget.transform.localPosition -= new Vector3(0f, CoordinateHelper.CHAR_GROUND_Y, 0f);
            // The layer is set recursively so that child meshes also reach the camera.
            this._agentOrTarget.SetLayerRecursively(LayerMask.NameToLayer(this._layer));
        }
    }

    public RenderTexture GetRenderTexture() {
        return this._rt;
    }

    private static List<string> _availableIDs = new List<string> {
        "Scr Test Layer 0",
        "Scr Test Layer 1",
        "Scr Test Layer 2",
        "Scr Test Layer 3",
        "Scr Test Layer 4",
        "Scr Test Layer 5",
        "Scr Test Layer 6",
        "Scr Test Layer 7",
        "Scr Test Layer 8",
        "Scr Test Layer 9",
    };

    /// <summary>
    /// Takes the first free name under the lock, or returns null when all ten are in use.
    /// </summary>
    private static string _GetNewID() {
        string result = null;
        lock (_availableIDs) {
            if (_availableIDs.Count > 0) {
                result = _availableIDs[0];
                _availableIDs.RemoveAt(0);
            }
        }

        return result;
    }

    private static void _RecycleID(string id) {
        lock (_availableIDs) {
            // The Contains check keeps a name from being listed twice if it is recycled again.
            if (!_availableIDs.Contains(id)) {
                _availableIDs.Add(id);
            }
        }
    }

    /// <summary>
    /// Do not call manually
    /// </summary>
    protected override void _DisposeInternal() {
        PrefabUtils.ReleaseObject(ref this._rig);
        PrefabUtils.ReleaseObject(ref this._agentOrTarget);
        if (!string.IsNullOrEmpty(this._layer)) {
            _RecycleID(this._layer);
            // Clearing the name means a second dispose cannot return it again.
            this._layer = null;
        }

        if (this._rt != null) {
            Object.Destroy(this._rt);
            this._rt = null;
        }
    }
}
