/*
 * Base behaviour for every UI element. It keeps a parent/child tree of entities that mirrors Unity
 * transforms, a list of named animations with one current animation, and two sets of dirty flags.
 * Each FixedUpdate, while _IsAutoUpdate is on, the current animation advances and the subclass's
 * UpdateEntity applies whatever changed. Any flags raised in _childrenDirty are then pushed down
 * through UpdateChildren, and both flag sets are reset. Subclasses call InitialiseEssential from
 * Initialise, because it fills _cachedTransform, which SetParent and the subclasses use.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class UIEntity : MonoBehaviour
{
    protected UI_TYPE _type;
    protected UIEntity _parentEntity;
    protected Transform _cachedTransform;
    /// <summary>
    /// The animation advanced by FixedUpdate. It is either one of _uiAnimations or null.
    /// </summary>
    private UIAnimation _currentUIAnimation;

    #region Public Variable
    public UI_PIVOT _Pivot = UI_PIVOT.Centre;
    public Vector3 _Position = Vector3.zero;
    public Vector3 _Angles = Vector3.zero;
    public Vector2 _Scale = Vector2.one;
    public Vector2 _Size = Vector2.one * 100;
    public Color _Colour = Color.white;

    /// <summary>
    /// When false, FixedUpdate skips this entity entirely: no animation step, no update and no
    /// dirty reset. Each successful ChangeAnimation call turns it back on.
    /// </summary>
    public bool _IsAutoUpdate = true;
    public bool _IsInheritPivot = true;
    #endregion variable

    #region Protected Variable
    protected List<UIEntity> _childEntities = new List<UIEntity>();
    /// <summary>
    /// _dirty holds the change flags for this entity's own update. _childrenDirty collects flags
    /// that must be forwarded to the children in the same FixedUpdate.
    /// </summary>
    protected UIDirty _dirty = new UIDirty();
    protected UIDirty _childrenDirty = new UIDirty();
    protected Vector3 _scaledPosition = Vector3.zero;
    protected Vector3 _pixelPivot = Vector3.zero;
    protected Vector3 _originalPixelPivot = Vector3.zero;
    /// <summary>
    /// Alpha after multiplying by the ancestors' alpha; subclasses read the parent's value of this
    /// to compute their own.
    /// </summary>
    protected float _resultAlpha = 1.0f;
    #endregion variable

    #region Private Variable
    private List<UIAnimation> _uiAnimations = new List<UIAnimation>();
    #endregion variable

    #region virtual Function
    public virtual void Initialise(UIEntity parent) { }
    public virtual void UpdateEntity(UIDirty forceUpdate = null) { }
    #endregion virtual function

    #region Public Function
    public void ForceUpdateEntity()
    {
        // UIDirty.AllTrue makes every update step run, whether or not the public values changed.
        UpdateEntity(UIDirty.AllTrue);
    }

    /// <summary>
    /// Updates this entity unless isUpdateThis is false, then recurses depth-first into every child
    /// with the same flags. Children always update themselves, because the recursive call leaves
    /// isUpdateThis at true.
    /// </summary>
    public void UpdateChildren(UIDirty forceUpdate = null, bool isUpdateThis = true)
    {
        if (isUpdateThis == true)
        {
            UpdateEntity(forceUpdate);
        }

        for (int i = 0; i < _childEntities.Count; i++)
        {
            _childEntities[i].UpdateChildren(forceUpdate);
        }
    }

    public void ForceUpdateChildren()
    {
        UpdateChildren(UIDirty.AllTrue);
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    /// <summary>
    /// A null parent is ignored. Otherwise the entity leaves the old parent's child list, joins the
    /// new one and its transform is reparented. Needs InitialiseEssential to have run first, since
    /// it writes _cachedTransform.
    /// </summary>
    public void SetParent(UIEntity parent)
    {
        if (parent == null)
        {
            return;
        }

        if (_parentEntity != null)
        {
            _parentEntity.RemoveChild(this);
        }

        parent.AddChild(this);

        _parentEntity = parent;
        _cachedTransform.parent = parent.transform;
    }
    #endregion public function

    #region Public Animation Function
    /// <summary>
    /// Ignored if null, if not linked to an entity, or if the first animation stored under its name
    /// is this same instance. A different instance with a matching name is still added, and
    /// GetAnimation(name) keeps returning the earlier one.
    /// </summary>
    public void AddAnimation(UIAnimation uiAnimation)
    {
        if (uiAnimation == null)
        {
            return;
        }

        if (null == uiAnimation.LinkedEntity)
        {
            return;
        }

        UIAnimation animation = GetAnimation(uiAnimation.Name);
        if (animation == uiAnimation)
        {
            return;
        }

        _uiAnimations.Add(uiAnimation);
        ChangeAnimation(uiAnimation);
    }

    public UIAnimation GetAnimation(string name)
    {
        return _uiAnimations.Find((UIAnimation uiAnimation) => { return uiAnimation.Name == name; });
    }

    public UIAnimation GetAnimation(int index)
    {
        // Indices outside 0..Count-1 give null instead of throwing, so removing by a bad index
        // does nothing.
        if (index < 0
            || index > _uiAnimations.Count - 1)
        {
            return null;
        }

        return _uiAnimations[index];
    }


    public void ChangeAnimation(UIAnimation uiAnimation)
    {
        if (uiAnimation == null)
        {
            return;
        }

        // Only animations already in the list can become current.
        bool exist = _uiAnimations.Contains(uiAnimation);
        if (exist == false)
        {
            return;
        }

        _currentUIAnimation = uiAnimation;
        // Restarts ticking so the new animation advances on the next FixedUpdate.
        _IsAutoUpdate = true;
    }

    public void ChangeAnimation(string name)
    {
        UIAnimation uiAnimation = GetAnimation(name);
        if (uiAnimation == null)
        {
            return;
        }

        _currentUIAnimation = uiAnimation;
        _IsAutoUpdate = true;
    }

    public void ChangeAnimation(int index)
    {
        if (index < 0
            || index > _uiAnimations.Count - 1)
        {
            return;
        }

        _currentUIAnimation = _uiAnimations[index];
        _IsAutoUpdate = true;
    }

    public void RemoveAnimation(UIAnimation uiAnimation)
    {
        if (uiAnimation == null)
        {
            return;
        }

        // Clearing the current reference first means FixedUpdate never advances an animation that
        // has left the list.
        if (_currentUIAnimation == uiAnimation)
        {
            _currentUIAnimation = null;
        }

        uiAnimation.Clear();
        _uiAnimations.Remove(uiAnimation);
    }

    public void RemoveAnimation(string name)
    {
        UIAnimation uiAnimation = GetAnimation(name);
        RemoveAnimation(uiAnimation);
    }

    public void RemoveAnimation(int index, bool isRemove)
    {
        UIAnimation uiAnimation = GetAnimation(index);
        RemoveAnimation(uiAnimation);
    }
    #endregion Public animation function

    #region protected function
    /// <summary>
    /// Puts the entity on the UI layer and caches its transform, locked against editing. It is
    /// placed under the given parent and registered in its child list, or under UIManager's root
    /// transform when there is no parent.
    /// </summary>
    protected void InitialiseEssential(UIEntity parent)
    {
        gameObject.layer = LayerMask.NameToLayer(UIString.LAYER_UI);
        _cachedTransform = transform;
        _cachedTransform.hideFlags = HideFlags.NotEditable;

        if (parent)
        {
            _cachedTransform.parent = parent._cachedTransform;
            _parentEntity = _cachedTransform.parent.GetComponent<UIEntity>();
            parent.AddChild(this);
        }
        else
        {
            _cachedTransform.parent = UIManager.GetTransform();
        }
    }

    /// <summary>
    /// A null argument keeps the flags gathered so far; otherwise the given set replaces _dirty for
    /// this update.
    /// </summary>
    protected void CheckForceUpdate(UIDirty forceUpdate)
    {
        if (forceUpdate == null)
        {
            return;
        }
        _dirty = forceUpdate;
    }
    #endregion protected function

    #region private function
    void FixedUpdate()
    {
        if (_IsAutoUpdate == false)
        {
            return;
        }

        if (_currentUIAnimation != null)
        {
            _currentUIAnimation.UpdateAnimation();
        }

        UpdateEntity();

        // Forwards only when UpdateEntity raised a child flag, such as a changed alpha.
        // isUpdateThis is false because this entity was just updated.
        if (_childrenDirty.CheckTrue())
        {
            UpdateChildren(_childrenDirty, false);
        }

        // Resetting both sets makes the next step react only to new changes.
        ClearDirty();
    }

    void OnDestroy()
    {
        if (_parentEntity)
        {
            _parentEntity.RemoveChild(this);
        }

        // Walks backwards because RemoveAnimation removes each element from _uiAnimations during
        // the loop.
        for (int i = _uiAnimations.Count - 1; -1 < i; --i)
        {
            RemoveAnimation(_uiAnimations[i]);
        }

        UIManager.RemoveEntity(this);
    }

    void AddChild(UIEntity child)
    {
        if (child == null)
        {
            return;
        }

        // Each child is kept at most once, so repeated SetParent calls to the same parent don't
        // cause duplicate updates.
        if (_childEntities.Contains(child) == false)
        {
            _childEntities.Add(child);
        }
    }

    void RemoveChild(UIEntity child)
    {
        if (child == null)
        {
            return;
        }

        if (_childEntities.Contains(child) == true)
        {
            _childEntities.Remove(child);
        }
    }

    void ClearDirty()
    {
        _dirty = UIDirty.AllFalse;
        _childrenDirty = UIDirty.AllFalse;
    }
    #endregion private function

    #region Public Properties
    public UI_TYPE Type { get { return _type; } }
    public UIEntity ParentEntity { get { return _parentEntity; } }
    public Transform CachedTransform { get { return _cachedTransform; } }
    public UIAnimation CurrentUIAnimation { get { return _currentUIAnimation; } }
    public Vector3 ScaledPosition { get { return _scaledPosition; } }
    public Vector3 OriginalPixelPivot { get { return _originalPixelPivot; } }
    public float ResultAlpha { get { return _resultAlpha; } }
    public bool Active { get { return gameObject.activeInHierarchy; } }
    public int UIAnimationCount { get { return _uiAnimations.Count; } }
    #endregion Public Properties
}
