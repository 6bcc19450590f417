/*
 * Wraps the Dropdown on the same GameObject. It caches the component, fills its options from
 * strings, sets the selection and exposes the selected index as a reactive property. The property
 * is built on first access by reading dropdown.value every Update and passing on only changes. It
 * completes when the component is disabled, and OnDisable also disposes it and clears the field,
 * so the next access builds a new one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

/// <summary>
/// Drop downの拡張
/// </summary>
[RequireComponent(typeof(Dropdown))]
public class UIDropdownController : MonoBehaviour
{
    private Dropdown _dropdown;

    // Component 無効化時に Dispose する用
    private ReadOnlyReactiveProperty<int> dropdownValueReadOnlyReactiveProperty;

    /// <summary>
    /// dropdownをキャッシュしておく
    /// </summary>
    public Dropdown dropdown {
        get
        {
            return _dropdown ? _dropdown : (_dropdown = GetComponent<Dropdown>());
        }
    }

    /// <summary>
    /// 選択されたIndexを返す
    /// </summary>
    public ReadOnlyReactiveProperty<int> DropDownValueReactiveProperty {
        get
        {
            // Because the value is polled each Update, a change is seen one frame late at most,
            // whether made by the user or by SelectIndex.
            return dropdownValueReadOnlyReactiveProperty ?? (dropdownValueReadOnlyReactiveProperty = this.UpdateAsObservable().Select(_ => dropdown.value).DistinctUntilChanged().TakeUntilDisable(this).ToReadOnlyReactiveProperty());
        }
    }

    private void OnDisable()
    {
        if (dropdownValueReadOnlyReactiveProperty != null) {
            dropdownValueReadOnlyReactiveProperty.Dispose();
            dropdownValueReadOnlyReactiveProperty = null;
        }
    } 

    /// <summary>
    /// ドロップダウンの中身を入れる
    /// </summary>
    /// <param name="text">ドロップダウンの中身</param>
    public void SetupTexts(string[] text)
    {
        // Existing options are removed first, so the list matches the array exactly; each option
        // gets text and no image.
        dropdown.ClearOptions();
        List<Dropdown.OptionData> optionDatas = text
        .Select(s => new Dropdown.OptionData
        {
            image = null,
            text = s
        })
        .ToList();

        dropdown.AddOptions(optionDatas);
    }
    
    public void SelectIndex(int index)
    {
        dropdown.value = index;
    }
}
