/*
 * Keeps one prefab instance, chosen by a variant number, under a parent object. The constructor
 * and SetVariant both use UpdateObject, which releases the old instance, loads the prefab for
 * variant 1 or else for variant 0, parents it and sets a fixed local position. SetVariant does
 * nothing when the variant is unchanged.
 */
using UnityEngine;
using Mineria.Data;


public sealed class ModelVariantHolder : DisposableObject
{
    private GameObject m_parent;
    private GameObject m_currentObject;
    private int m_variant;

    public ModelVariantHolder(GameObject parent, int variant)
    {
        m_parent = parent;
        m_variant = variant;

        UpdateObject();
    }

    public GameObject GetCurrentObject()
    {
        return m_currentObject;
    }

    public int GetVariant()
    {
        return m_variant;
    }

    public void SetVariant(int variant)
    {
        if (m_variant != variant)
        {
            m_variant = variant;
            UpdateObject();
        }
    }

    protected override void _DisposeInternal()
    {
        PrefabUtils.ReleaseObject(ref m_currentObject);
    }

    private void UpdateObject()
    {
        PrefabUtils.ReleaseObject(ref m_currentObject);
        switch (m_variant)
        {
            default:
            // Any value other than 1, negatives included, loads the variant 0 prefab.
            case 0: m_currentObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648894466));
                break;

            case 1: m_currentObject = PrefabUtils.LoadInstance(MessageFactory.LookupString(1648894522));
                break;
        }

        if (null != m_parent)
        {
            m_currentObject.transform.parent = m_parent.transform;
        }

        m_currentObject.transform.localPosition = new Vector3(12.53032f, -20.02944f, 12.53031f);
    }
}
