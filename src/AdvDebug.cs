/*
 * On start, ends the scene-loading fade and fills a scrolling debug list with scenario buttons: 12
 * "test1_0NN" buttons, 22 "story1_N" buttons and 18 "scenarioI_J" buttons. Each button is added to
 * the content's item list, and the layout is recalculated once at the end. The title button fades
 * back to the Init scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvDebug : MonoBehaviour {
    [SerializeField]
    private GameObject advDebugButtonPrefab;

    [SerializeField]
    private FlexibleContent contents;

    private void Start()
    {
        //フェードインで表示
        Revolve.Utility.FadeSceneTransition.Instance.EndSceneLoading();

        // Emptying the list first means only the buttons built below are shown.
        contents.ItemList.Clear();
        string testLabelPrefix = "test1_0";

        for (int i = 1; i < 13; i++) {
            //ボタン作成
            GameObject obj = GameObject.Instantiate(advDebugButtonPrefab);
            AdvDebugButton button = obj.GetComponent<AdvDebugButton>();
            // D2 pads the number to two digits, so i = 1 gives "test1_001" and i = 12 gives
            // "test1_012".
            button.SetTitle(testLabelPrefix + string.Format("{0:D2}", i));
            button.SetScenarioMode();

            //登録
            contents.ItemList.Add(obj);

        }


        string storyLabelPrefix = "story1_";

        for (int i = 0; i < 22; i++) { 
            //ボタン作成
            GameObject obj = GameObject.Instantiate(advDebugButtonPrefab);
            AdvDebugButton button = obj.GetComponent<AdvDebugButton>();
            // These titles have no padding, for example "story1_0" up to "story1_21". Unlike the
            // other two groups, these buttons are not put into scenario mode.
            button.SetTitle(storyLabelPrefix + i);

            //登録
            contents.ItemList.Add(obj);

        }

        string scenarioLabelPrefix = "scenario";
        //スクロールリスト更新
        for (int i = 1; i < 7; i++) {

            for (int j = 1; j < 4; j++){
                //ボタン作成
                GameObject obj = GameObject.Instantiate(advDebugButtonPrefab);
                AdvDebugButton button = obj.GetComponent<AdvDebugButton>();
                // Six outer by three inner iterations give 18 titles, for example i = 3, j = 2
                // gives "scenario3_2".
                button.SetTitle(scenarioLabelPrefix + i + "_" + j);
                button.SetScenarioMode();

                //登録
                contents.ItemList.Add(obj);
            }                
        }

        //表示リストを再計算
        contents.ReSize(0, 0);

    }

    public void OnTitleButton()
    {
        Revolve.Utility.FadeSceneTransition.Instance.FadeChangeScene(Revolve.Utility.SceneNameEnum.Init, 0.3f);
    }
}
