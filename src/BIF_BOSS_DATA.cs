/// <summary>
/// One boss row: identity and text, monster stats each with a ratio, combat rates, animation, five
/// passive skill slots, three drop slots (item, chance, amount) and three equipment drop slots (id,
/// chance), where index i of each group of arrays describes one drop.
/// </summary>
public class BIF_BOSS_DATA
{
    public int num;
    public string name;
    public string index;
    public string icon;

    public int stage;
    public int grade;
    public string regist;
    public string description;
    public EMonsterType type;

    public ESex sex;
    public int level;
    public EAttackType attackType;

    public double attack;
    public float attackRatio;
    public int ac;
    public float acRatio;
    public int mr;
    public float mrRatio;
    public double hp;
    public int hpRatio;

    public float attackSpeed;
    public int critical;
    public int criticalDamage;

    public string animationTag;
    public int height;

    public int[] passiveSkill = new int[5];

    public int[] dropDBNum = new int[3];
    public int[] dropChance = new int[3];
    public int[] dropValue = new int[3];

    public int[] dropEquipDBNum = new int[3];
    public int[] dropEquipChance = new int[3];
}
