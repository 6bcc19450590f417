/*
 * Reads battle effect rows from SQLite, groups them into attack patterns per category, and plays a
 * pattern as an attack. Playing loads the named effect prefabs, creates them under this object and
 * plays sound effects. A coroutine then aims the effects, optionally moves and fades the attacker,
 * and waits until the tracked effects are destroyed. AttackCnt counts running attacks: Attack
 * raises it and BattleSceneFieldFinish lowers it, and IsAttack gates both the debug panel and
 * looping. OnGUI draws a scaled debug panel for picking patterns, toggling loop and success, and
 * changing playback speed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System;
using Assets;
using Revolve.Utility.Resource;

public class AttackController : MonoBehaviour 
{
    /// <summary>
    /// Button size and gap, in units of the 320×568 reference layout that OnGUI scales to the real
    /// screen.
    /// </summary>
    const float Width = 100;
    const float Height = 20;
    const float Margin = 5;
    [SerializeField]
    private GameObject AttackCard;
    [SerializeField]
    private GameObject DamageCard;
    /// <summary>
    /// -1 means no pattern has been picked yet. LoopAttack does nothing in that state, while
    /// LastIndex reports 0.
    /// </summary>
    int _lastIndex = -1;
    public int LastIndex
    {
        get { return _lastIndex != -1 ? _lastIndex : 0; }
    }
    public bool ShowGUI = true;
    float fadeSpeed = 0.1f;
    private int AttackCnt;
    private Vector2 _guiScreenSize = new Vector2(320, 568);
    private List<EffectData> attackPatternList;
    /// <summary>
    /// One database row of a pattern. DataType "Effect" rows name an asset to load through Value.
    /// "CharaFade" rows switch the attacker's fade and move on or off. DirectionSet turns the
    /// effect toward the defender, and ReleaseWait makes the attack wait until that effect is
    /// destroyed.
    /// </summary>
    [SerializeField]
    private struct AttackPatternData
    {
        public string DataType;
        public string Value;
        public bool DirectionSet;
        public bool ReleaseWait;
    }
    /// <summary>
    /// All rows with the same CategoryId form one entry. Rows with State 0 go to
    /// NormalAttackPattern, which is played on success, and all other rows go to CutAttackPattern.
    /// </summary>
    [SerializeField]
    private struct EffectData
    {
        public int CategoryId;
        public string Name;
        public List<AttackPatternData> NormalAttackPattern;
        public List<AttackPatternData> CutAttackPattern;
        public bool Active;
    }

    public bool IsAttack { get { return AttackCnt > 0; } }
    private bool _isUse;
    private bool _isLoopAttack;
    bool _isSuccess = true;
    float _effectSpeed = 1;
    private void Start()
    {
        // Runs every frame, but only while looping is on and no attack is running, so a new loop
        // attack starts as soon as the previous one finishes.
        this.UpdateAsObservable()
                .Where(_ => !IsAttack)
                .Where(_ => _isLoopAttack)
                .TakeUntilDestroy(this.gameObject)
                .Subscribe(_ =>
                {
                    LoopAttack();
                });
    }
    private void Awake()
    {
        attackPatternList = new List<EffectData>();
        List<BattleEffectData> effectDataList = SQLiteTool.Utility.Get<BattleEffectData>("select * from battle_effect;");
        foreach (var battleEffectData in effectDataList)
        {
            if (!attackPatternList.Exists(x => x.CategoryId == battleEffectData.CategoryId))
            {
                var tmpEffect = new EffectData
                {
                    CategoryId = battleEffectData.CategoryId,
                    Active = true,
                    Name = battleEffectData.Name,
                    NormalAttackPattern = new List<AttackPatternData>(),
                    CutAttackPattern = new List<AttackPatternData>()
                };
                attackPatternList.Add(tmpEffect);
            }
            // EffectData is a struct, so Find returns a copy. Its lists are shared references,
            // however, so rows added below reach the entry stored in the list.
            var effectData = attackPatternList.Find(x => x.CategoryId == battleEffectData.CategoryId);

            var patternData = new AttackPatternData()
            {
                Value = battleEffectData.Value,
                DataType = battleEffectData.DataType,
                DirectionSet = battleEffectData.DirectionSet,
                ReleaseWait = battleEffectData.ReleaseWait
            };
            if (battleEffectData.State == 0)
            {
                effectData.NormalAttackPattern.Add(patternData);
            }
            else {
                effectData.CutAttackPattern.Add(patternData);
            }
        }
    }

    private void LoopAttack()
    {
        if (IsAttack) { return; }
        if (_lastIndex == -1) { return; }
        // Passes the CategoryId of the picked list entry as the pattern id.
        Attack(AttackCard, DamageCard, attackPatternList[_lastIndex].CategoryId , 0, _isSuccess).Subscribe(_ => { });
    }
    public IObservable<Unit> Attack(GameObject offenseObj, GameObject defenseObj, int petternId ,  int elementType, bool isSuccess)
    {
        if(petternId == 0){ petternId = 1; }
        // The body runs only when the result is subscribed. The counter is raised at that point,
        // so callers must subscribe, as both callers here do.
        return Observable.Create<Unit>(observable =>
        {
            ++AttackCnt;
            EffectData selectPattern = attackPatternList.Find(x => x.CategoryId == petternId);//ここで攻撃検索
            Debug.Log(string.Format("攻撃タイプ:{0}", selectPattern.Name));
            var pattern = isSuccess ? selectPattern.NormalAttackPattern : selectPattern.CutAttackPattern;
            // For each Effect row, Value is formatted with elementType as {0} and cut to the text
            // after its last '/', and that name is loaded. For example, "a/b_{0}" with elementType
            // 2 loads "b_2".
            var load = (from s in pattern.Where(s => s.DataType == "Effect") select string.Format(s.Value , elementType) into s select s.Split('/').Last() into s select LoadAssetBundle(s)).ToArray();
            // WhenAll emits once, with results in the same order as load. SetBattleEffect depends
            // on this to pair each effect with its Effect row.
            var loadAll = Observable.WhenAll(load);
            loadAll.Subscribe(xs =>
            {
                var createObjects = new GameObject[xs.Length];
                for (var i = 0; i < xs.Length; i++)
                {
                    createObjects[i] = Instantiate(xs[i]);
                    createObjects[i].transform.SetParent(transform, false);
                }
                {
                    // The first sound is chosen from the pattern id. Ids 7, 8 and 9 map to SE_25,
                    // SE_23 and SE_24, and ids outside 1–9 keep SE_17.
                    CRISoundPlayer.SeTypeEnum seType = CRISoundPlayer.SeTypeEnum.SE_17 ;
                    switch (petternId)
                    {
                        case 1:
                            seType = CRISoundPlayer.SeTypeEnum.SE_17;
                            break;
                        case 2:
                            seType = CRISoundPlayer.SeTypeEnum.SE_18;
                            break;
                        case 3:
                            seType = CRISoundPlayer.SeTypeEnum.SE_19;
                            break;
                        case 4:
                            seType = CRISoundPlayer.SeTypeEnum.SE_20;
                            break;
                        case 5:
                            seType = CRISoundPlayer.SeTypeEnum.SE_21;
                            break;
                        case 6:
                            seType = CRISoundPlayer.SeTypeEnum.SE_22;
                            break;
                        case 7:
                            seType = CRISoundPlayer.SeTypeEnum.SE_25;
                            break;
                        case 8:
                            seType = CRISoundPlayer.SeTypeEnum.SE_23;
                            break;
                        case 9:
                            seType = CRISoundPlayer.SeTypeEnum.SE_24;
                            break;
                    }
                    CRISoundPlayer.Instance.PlaySe(seType);
                    // A second sound plays 0.25 s later, and only for a successful attack.
                    Observable.Interval(TimeSpan.FromSeconds(0.25f)).Take(1).Subscribe(_ => {
                    if(isSuccess){
                        CRISoundPlayer.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_11);
                    }});
                }
                // The coroutine calls OnNext itself partway through, and the attack observable
                // completes only when the whole coroutine has finished.
                Observable.FromCoroutine(() => SetBattleEffect(offenseObj,defenseObj, createObjects,pattern,observable)).Subscribe(_ => { observable.OnCompleted(); });
            }, exception =>
            {

                // If a load fails, the running-attack count is released before the error is passed
                // on, so IsAttack does not stay stuck on true.
                Debug.Log("Error:" + exception);
                BattleSceneFieldFinish();
                observable.OnError(exception);
            });
            // Disposing the subscription cancels nothing, because the attack runs until it
            // finishes or fails.
            return Disposable.Empty;
        });
    }

    private IObservable<GameObject> LoadAssetBundle(string name)
    {
        // Wraps the callback-based loader as a one-item observable that is cut off if this object
        // is destroyed.
        return Observable.FromCoroutine<GameObject>(observaber => AssetBundleHelper.Effect.LoadSpfxEffect(name, o =>
        {
            observaber.OnNext(o);
            observaber.OnCompleted();
        }))
            .TakeUntilDestroy(gameObject);
    }

    IEnumerator SetBattleEffect(GameObject offence, GameObject defense , GameObject[] effects ,List<AttackPatternData> pattermAttack , IObserver<Unit> observable)
    {
        // Speed is read once, so changes made in the panel mid-attack do not affect it. Durations
        // below have the form fadeSpeed×k + 1 - speed. At speed 1 the outbound move takes 0.2 s;
        // at speed 0.5 it takes 0.7 s.
        var speed = _effectSpeed;
        var waitManagementObject = new List<GameObject>();
        var effectParams = pattermAttack.Where(x => x.DataType == "Effect").ToList();
        for (int i = 0; i < effects.Length; i++)
        {
            var t = effects[i];
            // Indexes the Effect rows only, in the same order the effects were loaded.
            var param = effectParams[i];
            t.transform.position = offence.transform.position;
            var sparkEffect = t.GetComponent<SPFX.SPFXInstance>();

            sparkEffect.PlaySpeed = speed;
            // Effects tracked here hold the attack open until each one has been destroyed.
            if (param.ReleaseWait)
            {
                waitManagementObject.Add(t);
            }
            if (defense != null)
            {
                sparkEffect.TargetTransform = defense.transform;

                if (param.DirectionSet)
                {
                    var lookPosition = defense.transform.position;
                    // The look target is lifted to this controller's height, so the effect turns
                    // mainly about the vertical axis.
                    lookPosition.y = transform.position.y;
                    t.transform.LookAt(lookPosition);
                }
            }
        }
        // The outbound step runs only if a CharaFade row has Value "1". It fades the attacker's
        // CharacterBreathing child to alpha 0 and, if there is a defender, moves it toward the
        // defender.
        if (pattermAttack.Where(x => x.DataType == "CharaFade").Any(x => x.Value == "1"))
        {
            var offenceObj = offence.transform.GetComponentInChildren<CharacterBreathing>();
            var offenceMesh = offenceObj.transform.GetComponentInChildren<MeshRenderer>();
            if (defense != null)
            {
                // At speed 1 the move takes 0.2 s, the fade takes 0.15 s and the wait below is 0.1
                // s, so the coroutine continues before the move has finished.
                StartCoroutine(MovePosition(offenceObj.gameObject, defense.transform.position, fadeSpeed * 2f + 1 - speed));
            }
            StartCoroutine(changeAlpha(offenceMesh.material, fadeSpeed * 1.5f + 1 - speed, 0));
            yield return new WaitForSeconds(fadeSpeed + 1 - speed);
        }
            yield return 0;//これを入れないと　同時処理されるときに　何故かATKの表示がおかしくなる
        float timeOut = 0.25f;
        while (timeOut > 0)
        {
            timeOut -= Time.deltaTime;
            yield return 0;
        }

        // Subscribers are told the hit has landed about 0.25 s after setup, before the effects
        // have finished.
        observable.OnNext(Unit.Default);

        bool isEnd = false;
        // Checked every frame until each tracked effect has been destroyed. If the list is empty,
        // All is true and the wait ends on the next frame.
        this.UpdateAsObservable()
            .Where(_ => waitManagementObject.All(effect => effect == null))
            .Take(1)
            .Subscribe(_ => { isEnd = true; });
        while (!isEnd) { yield return 0; }
        if (pattermAttack.Where(x => x.DataType == "CharaFade").Any(x => x.Value == "true"))
        {
            var offenceObj = offence.transform.GetComponentInChildren<CharacterBreathing>();
            var offenceMesh = offenceObj.transform.GetComponentInChildren<MeshRenderer>();
            // The return step jumps the attacker three quarters of the way back, tweens the rest
            // of the way while fading back to alpha 1, and finally zeroes its local position.
            offenceObj.transform.position = Vector3.Lerp( offenceObj.transform.position  , offence.transform.position , 0.75f );
            StartCoroutine(MovePosition(offenceObj.gameObject, offence.transform.position, fadeSpeed * 1f + 1 - speed));
            StartCoroutine(changeAlpha(offenceMesh.material, fadeSpeed * 1f + 1 - speed, 1));
            
            yield return new WaitForSeconds(fadeSpeed + 1 - speed);
            offenceObj.transform.localPosition = Vector3.zero;
        }
        // Lowers the running-attack count, which lets the loop or the panel start the next attack.
        BattleSceneFieldFinish();
    }

    /// <summary>
    /// Moves the material alpha linearly from its current value to toAlpha over timeOut seconds,
    /// starting on the next frame. Time is clamped so the last step lands exactly on the target. If
    /// timeOut is 0 or less, the loop is skipped and the target is set at once.
    /// </summary>
    IEnumerator changeAlpha(Material material ,float timeOut , float toAlpha)
    {
        var color = material.color;
        
        float time = 0.0f;
        var startColor = color.a;
        float wa = toAlpha - startColor;
        yield return 0;
        while (time < timeOut)
        {
            time = Mathf.Clamp(time + Time.deltaTime, 0.0f, timeOut);
            color.a = startColor + (wa) * (time / timeOut);
            material.color = color;
            yield return 0;
        }
        color.a = toAlpha;
        material.color = color;
        yield return 0;
    }

    /// <summary>
    /// Tweens the world position the same way changeAlpha tweens alpha, ending exactly on the
    /// target. A duration of 0 or less jumps straight there.
    /// </summary>
    IEnumerator MovePosition(GameObject obj , Vector3 position , float timeOut)
    {
        float time = 0f;
        Vector3 start = obj.transform.position;
        Vector3 wa = position - start;
        yield return 0;
        while (time < timeOut)
        {
            time = Mathf.Clamp(time + Time.deltaTime, 0.0f, timeOut);
            Vector3 pos = start + (wa) * (time / timeOut);
            obj.transform.position = pos;
            yield return 0;
        }
        obj.transform.position = position;
        yield return 0;
    }

    private void BattleSceneFieldFinish()
    {
        AttackCnt--;
    }

    /// <summary>
    /// Lowers AttackCnt half a second after it starts.
    /// </summary>
    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.5f);
        --AttackCnt;
        yield return 0;
    }
    /// <summary>
    /// Moves a rect up by one button height plus the margin, so the controls stack upward from the
    /// bottom-right corner.
    /// </summary>
    private Rect incRect(Rect nowRect)
    {
        var rect = nowRect;
        rect.y -= Height + Margin;
        return rect;
    }

    void OnGUI()
    {
        if (!ShowGUI) { return; }
        var screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
        var stRate = Screen.width / _guiScreenSize.x;
        var hRate = Screen.height / _guiScreenSize.y;
        // Uses the smaller of the two ratios to the 320×568 reference so the panel fits on screen.
        // A 640×1136 screen gives a factor of 2.
        var useRate = Mathf.Min(stRate, hRate);
        GUIUtility.ScaleAroundPivot(new Vector2(useRate, useRate), screenCenter);
        // The toggle sits in the screen's bottom-right corner and is mapped back through the
        // scaling matrix, so it stays in the corner at any scale.
        Rect rect = GUIUtility.ScreenToGUIRect(new Rect(Screen.width - (Width * useRate), Screen.height - (Height * useRate), Width, Height));

        if (GUI.Button(rect, string.Format("攻撃【{0}】", _isUse ? "非表示" : "表示")))
        {
            _isUse = !_isUse;
        }

        if (!_isUse)
        {
            // The scaling matrix is reset on both exits so it does not carry over to other GUI
            // code.
            GUI.matrix = Matrix4x4.identity;
            return;
        }
        // Two steps leave a blank row above the toggle.
        rect = incRect(rect);
        rect = incRect(rect);

        if (GUI.Button(rect, string.Format("Loop【{0}】", _isLoopAttack ? "ON" : "OFF")))
        {
            _isLoopAttack = !_isLoopAttack;
        }
        rect = incRect(rect);
        if (GUI.Button(rect, string.Format("State【{0}】", _isSuccess ? "成功" : "失敗")))
        {
            _isSuccess = !_isSuccess;
        }
        rect = incRect(rect);
        rect = incRect(rect);

        if (attackPatternList != null)
        {
            // The list is drawn in reverse while the rect moves upward, so the first pattern ends
            // up at the top.
            for (var i = attackPatternList.Count - 1; i >= 0; i--)
            {
                if (!attackPatternList[i].Active) { continue; }
                // In loop mode a click only picks the pattern, and LoopAttack plays it. During a
                // manual attack the names are shown as non-clickable boxes. Otherwise a click
                // plays the pattern at once.
                if (_isLoopAttack)
                {
                    if (GUI.Button(rect, attackPatternList[i].Name))
                    {
                        _lastIndex = i;
                    };
                }
                else if (IsAttack)
                {
                    GUI.Box(rect, attackPatternList[i].Name);
                }
                else
                {
                    if (GUI.Button(rect, attackPatternList[i].Name))
                    {
                        _lastIndex = i;
                        // Passes the CategoryId of entry i as the pattern id; id 0 becomes pattern 1
                        // inside Attack.
                        Attack(AttackCard, DamageCard, attackPatternList[i].CategoryId , 0, _isSuccess).Subscribe(_=>{});
                    }
                }
                rect = incRect(rect);
            }
        }

        Rect speedRect = rect;
        // The speed row is split into sixths, with widths 1, 2, 2 and 1, for the <, <<, >> and >
        // buttons.
        float wd = rect.width / 6f;
        speedRect.width = wd;

        if (GUI.Button(speedRect, "<")) { _effectSpeed -= 0.01f; };
        speedRect.x += wd;
        speedRect.width = wd * 2;

        if (GUI.Button(speedRect, "<<")) { _effectSpeed -= 0.05f; };
        speedRect.x += wd * 2;
        speedRect.width = wd * 2;

        if (GUI.Button(speedRect, ">>")) { _effectSpeed += 0.05f; ; };
        speedRect.x += wd * 2;
        speedRect.width = wd;

        if (GUI.Button(speedRect, ">")) { _effectSpeed += 0.01f; ; };
        // Speed is kept within [0.01, 2]. The outbound fade (0.15 + 1 - speed) and move (0.2 + 1 -
        // speed) become zero or negative from about 1.15 and 1.2, and changeAlpha and MovePosition
        // then set their final values immediately.
        _effectSpeed = Mathf.Clamp(_effectSpeed, 0.01f, 2f);


        rect = incRect(rect);
        // Clicking the speed label resets the speed to 1.
        if (GUI.Button(rect, string.Format("Speed【{0:0.00}】",_effectSpeed)))
        {
            _effectSpeed = 1;
        }
        
        GUI.matrix = Matrix4x4.identity;
    }
}
