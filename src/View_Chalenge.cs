/*
 * Runs a timed ten-round picture quiz in which each round shows four distinct random cards, one of
 * which matches the name text, and the player taps a card. Start builds the UI and draws round one
 * through Next. Two seconds later, Begin plays the name's clip and starts a timer whose callback,
 * TimeBack, counts down the number shown in mTime. Each card tap marks the current round's marker
 * under IndexParent and calls Next, which either draws new cards or calls Over. Over scores
 * rightCount with stars and a percentage, and OnclickOverPlay resets the shared fields to replay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class View_Chalenge : MonoBase
{
    /// <summary>
    /// 卡盒
    /// </summary>
    private GridLayoutGroup mGrid;

    /// <summary>
    /// 游戏名称文本
    /// </summary>
    private Text mName;

    /// <summary>
    /// 计时
    /// </summary>
    private Text mTime;

    /// <summary>
    /// 序列
    /// </summary>
    private GridLayoutGroup IndexParent;

    /// <summary>
    /// 正确数量
    /// </summary>
    private int rightCount = 0;

    /// <summary>
    /// Zero-based current round, starting at -1 so that the first UpdateIndex call moves it to 0;
    /// reaching 10 ends the game.
    /// </summary>
    private int index = -1;
    /// <summary>
    /// Set by Begin and never cleared, so after a replay InitCard plays each round's clip at once.
    /// </summary>
    private bool isStart = false;

    /// <summary>
    /// Called by name through Invoke two seconds after Start; it plays the first round's clip only
    /// on its first run, because InitCard skipped that clip while isStart was false.
    /// </summary>
    private void Begin()
    {
        if (!isStart)
        {
            string sound = "S" + DataManage._sole.GetArKeyForName(mName.text) + "01.mp3";
            Destroy(mName.transform.parent.GetComponent<AudioSource>());
            Manage._sole.mSound.PlaySoundForGameObject(mName.transform.parent.gameObject, sound);
        }
        isStart = true;
        // Apart from OnclickOverPlay, this is the only place the countdown callback TimeBack is
        // registered.
        GameTimer.AddGameTime(gameObject, 1, false, 60, TimeBack);
    }

    void Start()
    {
        Manage._sole.mSound.PlaySound("GameStart.mp3");
        Manage._sole.mSound.PlayMusic("GameBG.mp3");
        // Makes the reference resolution match the actual screen, so the canvas scaler works in
        // screen pixels.
        GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);
        GameObject parent = CreateChild(gameObject, Vector3.zero, "parent", 0);
        CreateImage(parent, 5020);
        CreateImage(parent, 1005);
        CreateImage(parent, 5029);
        CreateImage(parent, 5027);
        UIImage tipParent = CreateImage(parent, 5026);
        CreateButton(parent, 5001, OnlickClose);

        mTime = CreateText(tipParent.gameObject, "60", 100, new Vector3(0, 25, 0), new Vector2(200, 200), Color.black);

        UIImage tipChallenge = CreateImage(parent, 5021);

        UIButton nameButton = CreateButton(tipChallenge.gameObject, 5006, OnclickName);
        mName = CreateText(nameButton.gameObject, string.Empty, 36, Vector3.zero, new Vector2(200, 64), Color.black);

        IndexParent = CreateChild(tipChallenge.gameObject, new Vector3(-300, 230, 0), "IndexParent", 0).AddComponent<GridLayoutGroup>();
        {
            // A single fixed column stacks the ten round markers vertically, and cells scale with
            // yScale.
            IndexParent.cellSize = new Vector2(50 * yScale, 50 * yScale);
            IndexParent.spacing = new Vector2(1, 1);
            IndexParent.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            IndexParent.constraintCount = 1;
        }

        // Creates one marker per round, labelled 1 to 10. Later code finds markers with
        // GetChild(index), so child order must equal round order.
        for (int i = 0; i < 10; i++)
        {
            GameObject go = CreateImage(IndexParent.gameObject, 5023).gameObject;
            CreateText(go, (i + 1).ToString(), 24, Vector3.zero, new Vector2(36, 36), Color.white);
        }

        mGrid = CreateChild(tipChallenge.gameObject, new Vector3(30, 50, 0), "Grid", 0).AddComponent<GridLayoutGroup>();
        {
            // With two fixed rows, the four cards lay out as a 2 by 2 block.
            mGrid.constraint = GridLayoutGroup.Constraint.FixedRowCount;
            mGrid.constraintCount = 2;
            mGrid.childAlignment = TextAnchor.MiddleCenter;
            mGrid.cellSize = new Vector2(270 * yScale, 220 * yScale);
            mGrid.spacing = new Vector2(10, 10);
        }

        Next();

        // The string must match the Begin method name exactly.
        Invoke("Begin", 2);
    }

    private void TimeBack(GameObject go)
    {
        // The text itself is the countdown state, so it must always hold an integer; for example,
        // "1" becomes "0" and then Over runs.
        int time = int.Parse(mTime.text);
        mTime.text = (time - 1).ToString();
        if (time == 1)
        {
            Over();
        }
    }

    void Next()
    {
        // Stops drawing rounds once index has reached 10.
        if (index < 10)
        {
            UpdateIndex();
        }
    }

    private void InitCard()
    {
        DestroyChild(mGrid.gameObject);

        List<int> list = new List<int>();

        // Draws card ids from 5101 to 5200, because the integer Random.Range excludes its upper
        // bound. Duplicates are skipped by the Contains check, so the loop ends with four distinct
        // ids.
        int right = Random.Range(5101, 5201);
        while (list.Count < 4)
        {
            if (!list.Contains(right))
            {
                list.Add(right);
            }
            right = Random.Range(5101, 5201);
        }

        // This local index shadows the field and picks which of the four positions, 0 to 3, gets
        // the right-answer handler.
        int index = UnityEngine.Random.Range(0, 4);

        for (int i = 0; i < list.Count; i++)
        {
            GameObject go = CreateImage(mGrid.gameObject, 5022).gameObject;
            UIButton button;
            if (index == i)
            {
                button = CreateButton(go, 5002, OnclickRight);
            }
            else
            {
                button = CreateButton(go, 5002, OnclickError);
            }

            // Assigns each button the image id of its drawn card.
            button._ImageId = list[i];
        }

        // The displayed name comes from the correct card's data, and the clip key below is looked
        // up from this text.
        mName.text = DataManage._sole.GetDataImage(list[index]).explain;

        // Skips the clip for the very first round, since Begin plays it after its two-second
        // delay.
        if (this.index == 0 && !isStart)
        {
            return;
        }
        string sound = "S" + DataManage._sole.GetArKeyForName(mName.text) + "01.mp3";
        // Removes any AudioSource left on the name object before playing, because OnclickName
        // refuses to play while one is present.
        Destroy(mName.transform.parent.GetComponent<AudioSource>());
        Manage._sole.mSound.PlaySoundForGameObject(mName.transform.parent.gameObject, sound);
    }

    void UpdateIndex()
    {
        index++;
        if (index < 10)
        {
            // Switches the current round's marker image to show that this round is active.
            IndexParent.transform.GetChild(index).GetComponent<UIImage>()._ImageID = 5024;
            //挑战内容
            InitCard();
        }
        else
        {
            Over();
        }
    }

    private void OnlickClose(GameObject go)
    {
        Manage._sole.mSound.PlaySound("tick.wav");
        Manage._sole.mScene._nextScene = "Main";
    }

    private void OnclickError(GameObject go)
    {
        // Taps are ignored until the timer has ticked at least once, which includes the two
        // seconds before Begin.
        if (mTime.text == "60")
        {
            return;
        }

        // Marks the round as wrong and clears its number label.
        IndexParent.transform.GetChild(index).GetComponent<UIImage>()._ImageID = 5031;
        IndexParent.transform.GetChild(index).GetComponentInChildren<Text>().text = string.Empty;
        Manage._sole.mSound.PlaySound("WrongAnswer.mp3");

        Next();
    }

    private void OnclickRight(GameObject go)
    {
        if (mTime.text == "60")
        {
            return;
        }

        IndexParent.transform.GetChild(index).GetComponent<UIImage>()._ImageID = 5025;
        IndexParent.transform.GetChild(index).GetComponentInChildren<Text>().text = string.Empty;
        Manage._sole.mSound.PlaySound("RightAnswer.mp3");
        // rightCount is the only input to the final score and stars.
        rightCount++;

        Next();
    }

    private void OnclickName(GameObject go)
    {

        string sound = "S" + DataManage._sole.GetArKeyForName(mName.text) + "01.mp3";
        // Plays nothing while an AudioSource is still attached to the name object.
        if (mName.transform.parent.GetComponent<AudioSource>() != null)
        {
            return;
        }
        Manage._sole.mSound.PlaySoundForGameObject(mName.transform.parent.gameObject, sound);
    }

    private void Over()
    {
        // Stops the countdown by removing the timer component.
        Destroy(GetComponent<GameTimer>());


        GameObject overParent = CreateChild(gameObject, Vector3.zero, "Over", 0);
        CreateImage(overParent, 5001);

        GameObject origin = CreateChild(overParent, Vector3.zero, "Origin", 0);

        List<UIImage> stars = new List<UIImage>();
        stars.Add(CreateImage(origin, 5004));
        stars.Add(CreateImage(origin, 5004));
        stars.Add(CreateImage(origin, 5004));
        stars.Add(CreateImage(origin, 5004));
        stars.Add(CreateImage(origin, 5004));

        stars[0].transform.localPosition = new Vector3(-164 * xScale, -103 * yScale, 1);
        stars[1].transform.localPosition = new Vector3(-100 * xScale, -152 * yScale, 1);
        stars[2].transform.localPosition = new Vector3(-15 * xScale, -168 * yScale, 1);
        stars[3].transform.localPosition = new Vector3(71 * xScale, -152 * yScale, 1);
        stars[4].transform.localPosition = new Vector3(137 * xScale, -97 * yScale, 1);

        stars[0].transform.localRotation = Quaternion.Euler(0, 0, 323);
        stars[1].transform.localRotation = Quaternion.Euler(0, 0, 333);
        stars[2].transform.localRotation = Quaternion.Euler(0, 0, 0);
        stars[3].transform.localRotation = Quaternion.Euler(0, 0, 32);
        stars[4].transform.localRotation = Quaternion.Euler(0, 0, 55);

        // Star i is full at 2(i+1) right answers or more, and half at exactly 2i+1. For example, 5
        // right gives full stars 0 and 1, a half star 2, and nothing for stars 3 and 4.
        for (int i = 0; i < 5; i++)
        {
            UIImage img = null;
            if (rightCount >= (1 + i) * 2)
            {
                img = CreateImage(stars[i].gameObject, 5006);
            }
            else if (rightCount == i * 2 + 1)
            {
                img = CreateImage(stars[i].gameObject, 5005);
            }

            if (img == null)
            {
                continue;
            }

            Tween tween = img.gameObject.AddComponent<Tween>();
            tween.TweenScale(0.2f, 0.2f, Vector3.zero, Vector3.one * 2);
            tween.onEnd = () =>
            {
                img.gameObject.AddComponent<Tween>().TweenScale(0, 0.1f, Vector3.one * 2, Vector3.one);
            };
        }

        // Results fall into three bands: 0 to 5 right, 6 to 8 right, and 9 or 10 right.
        if (rightCount < 6)
        {
            CreateImage(overParent, 5007);
            Manage._sole.mSound.PlaySound("GameEnd3.mp3");
        }
        else if (rightCount < 9)
        {
            CreateImage(overParent, 5009);
            Manage._sole.mSound.PlaySound("GameEnd2.mp3");
        }
        else
        {
            CreateImage(overParent, 5010);
            Manage._sole.mSound.PlaySound("GameEnd1.mp3");
        }

        GameObject resultParent = CreateChild(overParent, new Vector3(0, -290, 0), "result", 0);
        CreateImage(resultParent, 5011);
        CreateImage(resultParent, 5012);
        CreateImage(resultParent, 5032);
        // Adds a random 1 to 9 to nine points per right answer, so 10 right shows between 91% and
        // 99%.
        string score = (rightCount * 9 + Random.Range(1, 10)) + "%";
        CreateText(resultParent, score, (int)(32 * yScale), Vector3.zero, new Vector2(86 * xScale, 46 * yScale), Color.yellow);


        System.Action act = () =>
        {
            CreateButton(overParent, 5005, OnclickShare);
            CreateButton(overParent, 5003, OnclickOverPlay);
            CreateButton(overParent, 5004, OnclickGoBack);
        };
        // The buttons are created only inside the callback given to GetScreenTexture.
        GetScreenTexture(Application.persistentDataPath + "/photo.png", act, true);
    }

    private void OnclickOverPlay(GameObject go)
    {
        Manage._sole.mSound.PlaySound("tick.wav");

        // Restarts the countdown without the two-second delay.
        GameTimer.AddGameTime(gameObject, 1, false, 60, TimeBack);
        // The clicked button's parent is the over overlay, so this removes the whole results
        // screen.
        Destroy(go.transform.parent.gameObject);

        mTime.text = "60";
        index = -1;
        rightCount = 0;

        // Restores every marker to its initial image and number.
        for (int i = 0; i < IndexParent.transform.childCount; i++)
        {
            IndexParent.transform.GetChild(i).GetComponent<UIImage>()._ImageID = 5023;
            IndexParent.transform.GetChild(i).GetComponentInChildren<Text>().text = (i + 1).ToString();
        }

        // With index back at -1, this call draws round one.
        Next();

        mPhoto = null;
        Manage._sole.mScene.MemoryUnLoad();
    }

    private void OnclickGoBack(GameObject go)
    {
        Manage._sole.mSound.PlaySound("tick.wav");
        // Leaves the game by setting the next scene to Main.
        Manage._sole.mScene._nextScene = "Main";

        mPhoto = null;
        Manage._sole.mScene.MemoryUnLoad();
    }

    private void OnclickShare(GameObject go)
    {
        Manage._sole.mSound.PlaySound("tick.wav");
        // Opens the share view as a new child of this view.
        GameObject parent = CreateChild(gameObject, Vector3.zero, "Share", 0);
        parent.AddComponent<View_Share>();
    }
}
