/*
 * Pooled floating label for combat numbers. Each setter picks one of two Text objects, writes its
 * text and color, resets its position and starts DamageCoroutine. The coroutine raises and fades
 * the label over _time seconds, then returns the object to ObjectPoolManager. SetDamage and
 * SetHeal use _textDamage, while SetGold and SetResistCC use _textNormal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DamageModel : ObjectPoolBase
{
    public Text _textDamage;
    public Text _textNormal;
    public LetterSpacing letter;

    private float _time = 0.5f;
    /// <summary>
    /// Indexed by (int)type in SetDamage, so it needs an entry for each attack type value that
    /// reaches those branches.
    /// </summary>
    public Color[] color = new Color[5];

    public void SetDamage(double damage, EAttackType type, int skillIndex)
    {
        _textDamage.gameObject.SetActive(true);
        _textNormal.gameObject.SetActive(false);
        _time = 2.0f;
        // An exact zero is shown as the word miss rather than a number.
        if(damage == 0)
        {
            _textDamage.text = "miss";
        }            
        else
        {
            _textDamage.text = TextSupport.ToFormatString(damage);
        }

        switch (type)
        {
            case EAttackType.AD:
                _textDamage.color = color[(int)type];
                // The UI hit animation plays only for plain hits, where skillIndex is -1; skill
                // hits show just the colored number.
                if(skillIndex != -1)
                {

                }                
                else
                {
                    MonoSingleton<BattleManager>.Instance._battleUI.animDamageAD.state.SetAnimation(0, "1", false);
                }
                break;
            case EAttackType.MD:
                _textDamage.color = color[(int)type];
                if (skillIndex != -1)
                {
                }
                else
                {
                    MonoSingleton<BattleManager>.Instance._battleUI.animDamageMD.state.SetAnimation(0, "2", false);
                }
                break;
            case EAttackType.Tap:
                _textDamage.color = color[(int)type];
                if (skillIndex != -1)
                {
                }
                else
                {
                    MonoSingleton<BattleManager>.Instance._battleUI.animDamageTap.state.SetAnimation(0, "animation", false);
                }
                break;
            case EAttackType.Dot:
                _textDamage.color = color[(int)type];
                break;
            // None leaves the color as it was, which on a reused pooled object is whatever its
            // last use set.
            case EAttackType.None:
                break;
            default:
                break;
        }

        float x = 0;
        float y = 0;
        // The reset is needed because the coroutine moves the label upward during each use.
        _textDamage.transform.localPosition = new Vector3(x, y, 0);
        StartCoroutine(DamageCoroutine());
    }

    public void SetHeal(double heal)
    {
        _textDamage.gameObject.SetActive(true);
        _textNormal.gameObject.SetActive(false);
        _time = 2.0f;
        _textDamage.text = TextSupport.ToFormatString(heal);

        _textDamage.transform.localPosition = new Vector3(0, 0, 0);
        // Setting a full-alpha color also undoes the fade left on this pooled object by its
        // previous use.
        _textDamage.color = new Color(25.0f / 255.0f, 1.0f, 129.0f / 255.0f, 1.0f);

        StartCoroutine(DamageCoroutine());
    }

    public void SetGold(double gold)
    {
        _textDamage.gameObject.SetActive(false);
        _textNormal.gameObject.SetActive(true);
        _time = 2.0f;
        _textNormal.text = "+" + TextSupport.ToFormatString(gold);

        _textNormal.transform.localPosition = new Vector3(0, 0, 0); 
        _textNormal.color = Color.yellow;

        StartCoroutine(DamageCoroutine());
    }

    public void SetResistCC(string str)
    {
        _textDamage.gameObject.SetActive(false);
        _textNormal.gameObject.SetActive(true);
        _time = 2.0f;
        _textNormal.text = str;

        _textNormal.transform.localPosition = new Vector3(0, 0, 0);
        _textNormal.color = Color.yellow;

        StartCoroutine(DamageCoroutine());
    }

    IEnumerator DamageCoroutine()
    {
        yield return null;
        // The rate makes alpha fall by one over the whole lifetime. With _time 2, the label loses
        // 0.5 alpha per second while rising 80 units per second. It is computed after a one-frame
        // wait, from the _time the setter wrote.
        float alpha = 1.0f / _time;
        while (true)
        {
            _time -= Time.deltaTime;
            // Whichever text is active decides which label animates, matching the choice the
            // setter made.
            if (_textNormal.gameObject.activeSelf)
            {
                Vector3 pos = _textNormal.transform.localPosition;
                _textNormal.color = new Color(_textNormal.color.r, _textNormal.color.g, _textNormal.color.b, _textNormal.color.a - alpha * Time.deltaTime);
                _textNormal.transform.localPosition = new Vector3(pos.x, pos.y + 80 * Time.deltaTime, pos.z);
            }
            else
            {
                Vector3 pos = _textDamage.transform.localPosition;
                _textDamage.transform.localPosition = new Vector3(pos.x, pos.y + 80 * Time.deltaTime, pos.z);
                _textDamage.color = new Color(_textDamage.color.r, _textDamage.color.g, _textDamage.color.b, _textDamage.color.a - alpha * Time.deltaTime);
            }
            if (_time <= 0)
            {
                // Marks the object deactivated and hands it back to the pool before ending, so
                // nothing should touch it until a setter is called again.
                SetState(ObjectPoolState.Deactivate);
                MonoSingleton<ObjectPoolManager>.Instance.ReturnDamageModel(this);
                yield break;
            }
            yield return null;
        }
    }
}
