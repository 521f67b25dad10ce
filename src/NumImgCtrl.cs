/*
 * Shows a number from 0 to 999 with one Image per digit, using digit sprites loaded once per
 * resource path and shared through a static cache. Set either jumps to a value or sets a target
 * that Update approaches in steps of 1 or 10 about every 0.033 seconds; _UpdateNumber does each
 * step and redraws the digits. Awake needs m_ResourcePath already set, since it loads the sprites
 * and draws m_DefaultNumber right away.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NumImgCtrl : MonoBehaviour
{
    /// <summary>
    /// Static and never cleared here, so each path is loaded once for all instances.
    /// </summary>
    private static Dictionary<string, Res> gRes = new Dictionary<string, Res>();

    public class Res
    {
        public Dictionary<int, Sprite> sprites = new Dictionary<int, Sprite>();

        /// <summary>
        /// Keys each sprite by the last character of its name when that is a digit; other sprites
        /// are skipped, and two sprites ending in the same digit make Add throw.
        /// </summary>
        public void Load(string path)
        {
            var ss = Resources.LoadAll<Sprite>(path);
            foreach(var s in ss)
            {
                int num = -1;
                string lastChar = s.name[s.name.Length-1].ToString();
                if(int.TryParse(lastChar, out num))
                {
                    sprites.Add(num, s);
                }
            }
        }
    }

    // ï\é¶Ç…égópÇ∑ÇÈÉIÉuÉWÉFÉNÉg
    public List<GameObject> m_NumObjects;

    // àÍÅXÅAï\é¶Ç∑ÇÈêîéö
    public int m_DefaultNumber;

    // ì‡ïîèàóùóp
    public int m_CurrentNumber;
    public int m_AimNumber;

    [HideInInspector]
    public string m_ResourcePath;

    Res m_MyRes;

    void Awake()
    {
        if(!gRes.ContainsKey(m_ResourcePath))
        {
            m_MyRes = new Res();
            m_MyRes.Load(m_ResourcePath);
            gRes.Add(m_ResourcePath, m_MyRes);
        }
        else
        {
            m_MyRes = gRes[m_ResourcePath];
        }


        if (m_MyRes.sprites.Count == 0)
        {
            Debug.LogError("m_Sprites.Count is Zero.");
        }
        SetImm(m_DefaultNumber);
    }
    void Start()
    {
    }

    /// <summary>
    /// First step comes 0.2 s after start, later ones about every 0.033 s, at most one per frame.
    /// </summary>
    float update_interval = 0.2f;
    void Update()
    {
        update_interval -= Time.deltaTime;
        if (update_interval <= 0)
        {
            _UpdateNumber();
            // Adding rather than resetting carries any overshoot into the next wait.
            update_interval += 0.033f;
        }
    }

    // ì‡ïîèàóùóp
    public void _UpdateNumber(bool force=false)
    {
        // éwíËÇ≥ÇÍÇΩÇ‡ÇÃÇ∆à·Ç§ÇÊÇ§Ç»ÇÁÅAémé¿Ç…ïœìÆÇ∑ÇÈÅB
        if (!force && m_AimNumber == m_CurrentNumber)
        {
            return;
        }
        // Moves 10 at a time while the gap exceeds 50, then 1; e.g. 0 toward 120 goes 10, 20, ...
        // 70, then 71, 72, ... 120.
        if (m_AimNumber > m_CurrentNumber)
        {
            if (m_AimNumber - m_CurrentNumber > 50)
            {
                m_CurrentNumber += 10;
            }
            else
            {
                m_CurrentNumber++;
            }
        }
        else if (m_AimNumber < m_CurrentNumber)
        {
            if (m_CurrentNumber - m_AimNumber > 50)
            {
                m_CurrentNumber -= 10;
            }
            else
            {
                m_CurrentNumber--;
            }
        }

        // ï`âÊàªÇÃï∂éöóÒãÅÇﬂÇÈ
        int number = m_CurrentNumber;
        int work = number;
        int keta_max = 0;
        // Counts the digits of the current value, with 0 counting as one, capped at the number of
        // digit objects.
        while (work > 0)
        {
            ++keta_max;
            work /= 10;
            if (work <= 0)
            {
                break;
            }
        }
        if (keta_max <= 0)
        {
            keta_max = 1;
        }
        if (keta_max > m_NumObjects.Count)
        {
            keta_max = m_NumObjects.Count;
        }
        // Values that do not fit show as all nines; e.g. with two objects, 345 shows 99.
        int max_number = (int)Mathf.Pow(10,keta_max);
        if (number >= max_number)
        {
            number = max_number - 1;
        }
        List<int> digits = new List<int>(); // é¿ç€Ç…ñàâÒçÏÇ¡ÇƒÇÈÇÃÇ©Ç»ÅB
        int keta = 1;
        // Digits are collected least significant first, so object 0 holds the ones digit; 345
        // becomes 5, 4, 3.
        while (number > 0)
        {
            int num = number % 10;
            number /= 10;

            digits.Add(num);
            keta++;
        }

        if (digits.Count == 0)
        {
            digits.Add(0);
        }
        // Slots beyond the value's digits get -1 so they can be hidden.
        while (digits.Count < m_NumObjects.Count)
        {
            digits.Add(-1);
        }

        for (int i = 0; i < m_NumObjects.Count; ++i)
        {
            int index = digits[i];

            // Object 0 is always shown, so 0 still displays a single zero; higher empty slots are
            // hidden rather than showing leading zeros.
            if (index >= 0 || i==0)
            {
                m_NumObjects[i].SetActive(true);
                m_NumObjects[i].GetComponent<Image>().sprite = m_MyRes.sprites[index];
            }
            else
            {
                m_NumObjects[i].SetActive(false);
            }
        }

    }
    /// <summary>
    /// With imm the value is shown at once; otherwise only the target changes, clamped to 0–999,
    /// and the next step is due in about 0.033 s.
    /// </summary>
    public void Set(int val, bool imm = false)
    {
        if (imm)
        {
            SetImm(val);
        }
        else
        {
            m_AimNumber = val;

            if (m_AimNumber > 999)
            {
                m_AimNumber = 999;
            }
            if (m_AimNumber < 0)
            {
                m_AimNumber = 0;
            }

            update_interval = 0.033f;
        }
    }

    /// <summary>
    /// Clamps like Set, sets both current and target, and forces a redraw even when the value is
    /// unchanged.
    /// </summary>
    void SetImm(int val)
    {
        if (val > 999)
        {
            val = 999;
        }
        if (val < 0)
        {
            val = 0;
        }
        m_AimNumber = m_CurrentNumber = val;
        _UpdateNumber(true);

    }

}
