/// <summary>
/// One equipment row: its grade, the job, part, type and attack type it belongs to, and its four
/// base stats (attack, AC, MR, HP) held as doubles.
/// </summary>
public class EQUIPMENT_DATA
{
    public int num;
    public string name;
    public string description;
    public string icon;
    public int grade;
    public EJob job;
    public EquipmentPart part;
    public EquipmentType type;
    public EAttackType attackType;

    public double attack;
    public double ac;
    public double mr;
    public double hp;
}
