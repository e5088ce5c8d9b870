/*
 * Manages the visual antibiotic rings. Each press takes one ring from the pool, and only that
 * newest ring receives the start point, growth and release calls. Every ring still alive is ticked
 * each frame until it hands itself back through DestroyRing.
 */
using UnityEngine;
using System.Collections.Generic;
using MeshTools;
using DG.Tweening;

public class AntibioticDisplay : ManagedMonoBehaviour {
	
	public GameObject AntibioticRingPrefab;
	
	private AntibioticRing _ring;
	
	private BacteriaManager _manager;
    private List<AntibioticRing> _rings;
	
	public override void Setup(params Object[] args){
        _rings = new List<AntibioticRing>();
		_manager = args[0] as BacteriaManager;


        // Pre-Load and pool 10 sphere antibiotic rings for performance, they will be re-used from the pool
        List<GameObject> _ringPool = new List<GameObject>();

        // Takes ten rings from the pool and immediately returns them, so later Reset calls reuse
        // existing objects instead of instantiating them mid-game.
        for (int i = 0; i < 10; i++)
        {
            GameObject preload = ObjectPoolManager.createPooled(AntibioticRingPrefab, Vector3.zero, Quaternion.identity);
            _ringPool.Add(preload);
        }

        for (int i = 0; i < 10; i++)
        {
            ObjectPoolManager.destroyPooled(_ringPool[i]);
        }
        _ringPool.Clear();
    }
	
	public void Reset(){
		// The previous ring stays in _rings to finish shrinking; only this new ring is driven by
		// the setter methods below.
		_ring = ObjectPoolManager.createPooled(AntibioticRingPrefab, Vector3.zero, Quaternion.identity).GetComponent<AntibioticRing>();
		_ring.transform.SetParent(transform);
        _rings.Add(_ring);
    }
	
	public void SetAntibioticsStartPoint(Vector2 start){
		_ring.Setup(this, _manager, start);
	}
	
	public void GrowAntibiotics(float radius){
		_ring.Grow(radius);
	}
	
	public void ReleaseAntibiotics(){
		_ring.ReleaseAntibiotics();
	}
	
	public override void UpdateLoop(){
		for(int i = 0; i < _rings.Count; i++){
			_rings[i].UpdateLoop();
		}
	}
	
	public void DestroyRing(AntibioticRing ring){
		_rings.Remove(ring);
		ObjectPoolManager.destroyPooled(ring.gameObject);
	}

    public override void Destroy()
    {
        if (_ring)
        {
            _ring.Hide();
        }
        base.Destroy();
    }
}
