using UnityEngine;

/// <summary> Marks the store whose items' counters configure the confirmation dialogs' counters. </summary>
public class ConfiguratorStoreDialogFXCounter : MonoBehaviour
{
}
