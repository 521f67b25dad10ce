/*
 * Drops blocks at random intervals between m_IntervalMin and m_IntervalMax seconds. Each block is
 * chosen by weight from m_Rates and placed up to 10 units sideways and 50 units vertically from
 * this object.
 */
using UnityEngine;

public class StageMovingBlockFactory : MonoBehaviour
{
    //ブロックのプレハブ
    [SerializeField] GameObject[] m_BlockPartsList;

    [SerializeField] float[] m_Rates;

    float m_Interval;

    [SerializeField] float m_IntervalMin = 0.3f;
    [SerializeField] float m_IntervalMax = 1.0f;
    float m_IntervalNext = 0.5f;

    void Start()
    {
        m_IntervalNext = Random.Range(m_IntervalMin, m_IntervalMax);
    }

    void Update()
    {
        m_Interval += Time.deltaTime;
        //次のブロック投下時間まで経過したら
        if (m_Interval >= m_IntervalNext)
        {
            m_IntervalNext = Random.Range(m_IntervalMin, m_IntervalMax);
            m_Interval = 0;
            var blockMaxCount = m_BlockPartsList.Length;
            var value = Random.Range(0f, 1f);
            var index = 0;
            // Walks the weights like a roulette: with rates {0.5, 0.3} and value 0.7, 0.7 is over
            // 0.5 so 0.2 remains, which is within 0.3, giving index 1. A value past the sum of all
            // weights runs off the end.
            foreach(var rate in m_Rates)
            {
                if(value <= rate)
                {
                    break;
                }
                value -= rate;
                index++;
            }
            Debug.Log(index);
            // Clamps both a run-off index and weight lists longer than the prefab list to the last
            // prefab.
            index = Mathf.Min(index, m_BlockPartsList.Length - 1);
            var block = Instantiate(m_BlockPartsList[index]);
            var position = transform.position;
            position.y += Random.Range(-50f, 50f);
            position.x += Random.Range(-10f, 10f);
            block.transform.position = position;
            // Each prefab must have a Rigidbody2D and an AutoShadowSprite, or these lines throw.
            block.GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            block.GetComponent<AutoShadowSprite>().enabled = false;
        }
    }
}
