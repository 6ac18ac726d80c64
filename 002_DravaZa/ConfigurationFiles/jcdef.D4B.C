<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <Enumeration id="teSwitchStates">
    <Enum id="OFF">Off</Enum>
    <Enum id="ON">On</Enum>
  </Enumeration>
  <Enumeration id="teTankUnits">
    <Enum id="GALLONS">Gallons</Enum>
    <Enum id="LITERS">Liters</Enum>
  </Enumeration>
  <Enumeration id="teTankTypes">
    <Enum id="VERTCYL">Vertical cylinder</Enum>
    <Enum id="FLATHORZ">Horizontal flat ends</Enum>
    <Enum id="DISHHORZ">Horizontal dished ends</Enum>
    <Enum id="HOBROUND">Horizontal obround</Enum>
    <Enum id="VOBROUND">Vertical obround</Enum>
    <Enum id="LINVERT">Linear vertical</Enum>
    <Enum id="STIKCHRT">Stick chart</Enum>
  </Enumeration>
  <Enumeration id="teAlarmModes">
    <Enum id="OFF">Off</Enum>
    <Enum id="LATCHING">Latching</Enum>
    <Enum id="NONLATCH">Non-latching</Enum>
  </Enumeration>
  <Enumeration id="teTankSelects">
    <Enum id="NONE">None</Enum>
    <Enum id="TANK1">Tank 1</Enum>
    <Enum id="TANK2">Tank 2</Enum>
  </Enumeration>
  <Enumeration id="teAinFuncs">
    <Enum id="NONE">None</Enum>
    <Enum id="LVLOTHER">Level other sensor</Enum>
    <Enum id="LVLWF7">Level 7 ft sensor</Enum>
    <Enum id="LVLWF12">Level 12 ft sensor</Enum>
    <Enum id="LVLUL18">Level 18 ft ultrasonic</Enum>
    <Enum id="LVLWATER">Water level</Enum>
    <Enum id="HEADOTHER">Head other sensor</Enum>
    <Enum id="HEADHL7">Head 7 ft sensor</Enum>
    <Enum id="HEADHL15">Head 15 ft sensor</Enum>
    <Enum id="LKHDA2">Leak HD-A2 sensor</Enum>
    <Enum id="LKCONTAC">Leak contact</Enum>
    <Enum id="FILALMLS">Fill alarm level switch</Enum>
    <Enum id="FILALMAS">Fill alarm acoustic switch</Enum>
    <Enum id="VENTLS">Vent level switch</Enum>
    <Enum id="LOWLS">Low level switch</Enum>
  </Enumeration>
  <Enumeration id="teDinFuncs">
    <Enum id="NONE">None</Enum>
    <Enum id="LKCONTAC">Leak contact</Enum>
    <Enum id="FILALMLS">Fill alarm level switch</Enum>
    <Enum id="VENTLS">Vent level switch</Enum>
    <Enum id="LOWLS">Low level switch</Enum>
  </Enumeration>
  <Enumeration id="teSensorOptions">
    <Enum id="PRIMARY">Primary</Enum>
    <Enum id="SECONDARY">Secondary</Enum>
  </Enumeration>
  <Enumeration id="teRelayFuncs">
    <Enum id="NONE">None</Enum>
    <Enum id="HIGHHIGH">High-high alarm</Enum>
    <Enum id="HIGH">High alarm</Enum>
    <Enum id="LOW">Low alarm</Enum>
    <Enum id="LOWLOW">Low-low alarm</Enum>
  </Enumeration>
  <Enumeration id="teAoutFuncs">
    <Enum id="NONE">None</Enum>
    <Enum id="TANK1VOL">Tank 1 volume</Enum>
    <Enum id="TANK2VOL">Tank 2 volume</Enum>
  </Enumeration>
  <AgamaItem id="apD4B_NumberOfTanks" persistent="true">
    <TagName>NumberOfTanks</TagName><Description>Number of tanks</Description><ValueType>UINT8</ValueType><Count>1</Count><Limits min="1" max="2"/><Default>1</Default>
    <MBAddress>40001</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_SerialNumber" persistent="true">
    <TagName>SerialNumber</TagName><Description>Serial number</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="4294967295"/><Default>0</Default>
    <MBAddress>40002</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="true" ROModbus="true"/>
  </AgamaItem>
  <AgamaItem id="spD4B_LocationName" persistent="true">
    <TagName>LocationName</TagName><Description>Location name</Description><ValueType>STRING</ValueType><Count>16</Count><Default>SITE 1</Default>
    <MBAddress>40004</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="dpCOM1_StopBits" persistent="true">
    <TagName>COM1StopBits</TagName><Description>COM1 two stop bits</Description><ValueType>Bit</ValueType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>1</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKMidnightPrint" persistent="true">
    <TagName>TANKMidnightPrint</TagName><Description>Print at midnight</Description><ValueType>UINT8</ValueType><EnumType>teSwitchStates</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40020</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKPrintDelivery" persistent="true">
    <TagName>TANKPrintDelivery</TagName><Description>Print deliveries</Description><ValueType>UINT8</ValueType><EnumType>teSwitchStates</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40021</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKPrintAlarm" persistent="true">
    <TagName>TANKPrintAlarm</TagName><Description>Print alarms</Description><ValueType>UINT8</ValueType><EnumType>teSwitchStates</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40022</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKPrintSunday" persistent="true">
    <TagName>TANKPrintSunday</TagName><Description>Print on Sundays</Description><ValueType>UINT8</ValueType><EnumType>teSwitchStates</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40023</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="dpD4B_PrinterOption" persistent="true">
    <TagName>PrinterOption</TagName><Description>Printer installed</Description><ValueType>Bit</ValueType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>2</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="dpD4B_TANKUnits" persistent="true">
    <TagName>TANKUnits</TagName><Description>Volume units</Description><ValueType>Bit</ValueType><EnumType>teTankUnits</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>3</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKAlarmDelaySec" persistent="true">
    <TagName>TANKAlarmDelaySec</TagName><Description>Alarm delay (s)</Description><ValueType>UINT16</ValueType><Count>1</Count><Limits min="0" max="3600"/><Default>5</Default>
    <MBAddress>40024</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_OvrfillAutoALMSILSec" persistent="true">
    <TagName>OvrfillAutoALMSILSec</TagName><Description>Overfill alarm auto silence (s)</Description><ValueType>UINT16</ValueType><Count>1</Count><Limits min="0" max="3600"/><Default>60</Default>
    <MBAddress>40025</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1Type" persistent="true">
    <TagName>TANK1Type</TagName><Description>Tank 1 type</Description><ValueType>UINT8</ValueType><EnumType>teTankTypes</EnumType><Count>1</Count><Limits min="0" max="6"/><Default>0</Default>
    <MBAddress>40026</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="spD4B_TANK1AliasString" persistent="true">
    <TagName>TANK1AliasString</TagName><Description>Tank 1 name</Description><ValueType>STRING</ValueType><Count>16</Count><Default>TANK 1</Default>
    <MBAddress>40027</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1Diameter" persistent="true">
    <TagName>TANK1Diameter</TagName><Description>Tank 1 diameter</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>96</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40043</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1OverallLength" persistent="true">
    <TagName>TANK1OverallLength</TagName><Description>Tank 1 overall length</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="9999.99"/><Default>240</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40045</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1StraightLength" persistent="true">
    <TagName>TANK1StraightLength</TagName><Description>Tank 1 straight length</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="9999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40047</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1ObroundWidth" persistent="true">
    <TagName>TANK1ObroundWidth</TagName><Description>Tank 1 obround width</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40049</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1ObroundHeight" persistent="true">
    <TagName>TANK1ObroundHeight</TagName><Description>Tank 1 obround height</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40051</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1FullDepth" persistent="true">
    <TagName>TANK1FullDepth</TagName><Description>Tank 1 full depth</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40053</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolumeAtFullDepth" persistent="true">
    <TagName>TANK1VolumeAtFullDepth</TagName><Description>Tank 1 volume at full depth</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999999.9"/><Default>0</Default><DecimalPoint>1</DecimalPoint>
    <MBAddress>40055</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1StrikerHeight" persistent="true">
    <TagName>TANK1StrikerHeight</TagName><Description>Tank 1 striker height</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="99.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40057</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1NumTanksInParallel" persistent="true">
    <TagName>TANK1NumTanksInParallel</TagName><Description>Tank 1 tanks in parallel</Description><ValueType>UINT8</ValueType><Count>1</Count><Limits min="1" max="10"/><Default>1</Default>
    <MBAddress>40059</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1StickInchesDiff" persistent="true">
    <TagName>TANK1StickInchesDiff</TagName><Description>Tank 1 stick chart step</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="99.99"/><Default>1</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40060</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1StickVol" persistent="true">
    <TagName>TANK1StickVol</TagName><Description>Tank 1 stick chart volumes</Description><ValueType>FLOAT</ValueType><Count>4</Count><Limits min="0" max="999999.9"/><Default>0</Default><DecimalPoint>1</DecimalPoint>
    <MBAddress>40062</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolHighHighMode" persistent="true">
    <TagName>TANK1VolHighHighMode</TagName><Description>Tank 1 high-high alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40070</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolHighMode" persistent="true">
    <TagName>TANK1VolHighMode</TagName><Description>Tank 1 high alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40071</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolLowMode" persistent="true">
    <TagName>TANK1VolLowMode</TagName><Description>Tank 1 low alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40072</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolLowLowMode" persistent="true">
    <TagName>TANK1VolLowLowMode</TagName><Description>Tank 1 low-low alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40073</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1HighWaterAlarmMode" persistent="true">
    <TagName>TANK1HighWaterAlarmMode</TagName><Description>Tank 1 high water alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40074</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolHighHighSP" persistent="true">
    <TagName>TANK1VolHighHighSP</TagName><Description>Tank 1 high-high alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40075</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolHighSP" persistent="true">
    <TagName>TANK1VolHighSP</TagName><Description>Tank 1 high alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40077</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolLowSP" persistent="true">
    <TagName>TANK1VolLowSP</TagName><Description>Tank 1 low alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40079</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1VolLowLowSP" persistent="true">
    <TagName>TANK1VolLowLowSP</TagName><Description>Tank 1 low-low alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40081</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1HighWaterAlarmSP" persistent="true">
    <TagName>TANK1HighWaterAlarmSP</TagName><Description>Tank 1 high water alarm level</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="99.99"/><Default>2</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40083</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1DeliveryStartVol" persistent="true">
    <TagName>TANK1DeliveryStartVol</TagName><Description>Tank 1 delivery start volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>100</Default>
    <MBAddress>40085</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1DeliveryStopSec" persistent="true">
    <TagName>TANK1DeliveryStopSec</TagName><Description>Tank 1 delivery stop time (s)</Description><ValueType>UINT16</ValueType><Count>1</Count><Limits min="0" max="3600"/><Default>300</Default>
    <MBAddress>40087</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="dpD4B_TANK1TrackDelCon" persistent="true">
    <TagName>TANK1TrackDelCon</TagName><Description>Tank 1 delivery tracking</Description><ValueType>Bit</ValueType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>4</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1TheftAlmEnable" persistent="true">
    <TagName>TANK1TheftAlmEnable</TagName><Description>Tank 1 theft alarm</Description><ValueType>UINT8</ValueType><EnumType>teSwitchStates</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40088</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1TheftVolSP" persistent="true">
    <TagName>TANK1TheftVolSP</TagName><Description>Tank 1 theft volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40089</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK1TheftRateSP" persistent="true">
    <TagName>TANK1TheftRateSP</TagName><Description>Tank 1 theft rate</Description><ValueType>UINT16</ValueType><Count>1</Count><Limits min="0" max="9999"/><Default>0</Default>
    <MBAddress>40091</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2Type" persistent="true">
    <TagName>TANK2Type</TagName><Description>Tank 2 type</Description><ValueType>UINT8</ValueType><EnumType>teTankTypes</EnumType><Count>1</Count><Limits min="0" max="6"/><Default>0</Default>
    <MBAddress>40092</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="spD4B_TANK2AliasString" persistent="true">
    <TagName>TANK2AliasString</TagName><Description>Tank 2 name</Description><ValueType>STRING</ValueType><Count>16</Count><Default>TANK 2</Default>
    <MBAddress>40093</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2Diameter" persistent="true">
    <TagName>TANK2Diameter</TagName><Description>Tank 2 diameter</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>96</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40109</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2OverallLength" persistent="true">
    <TagName>TANK2OverallLength</TagName><Description>Tank 2 overall length</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="9999.99"/><Default>240</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40111</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2StraightLength" persistent="true">
    <TagName>TANK2StraightLength</TagName><Description>Tank 2 straight length</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="9999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40113</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2ObroundWidth" persistent="true">
    <TagName>TANK2ObroundWidth</TagName><Description>Tank 2 obround width</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40115</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2ObroundHeight" persistent="true">
    <TagName>TANK2ObroundHeight</TagName><Description>Tank 2 obround height</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40117</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2FullDepth" persistent="true">
    <TagName>TANK2FullDepth</TagName><Description>Tank 2 full depth</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40119</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolumeAtFullDepth" persistent="true">
    <TagName>TANK2VolumeAtFullDepth</TagName><Description>Tank 2 volume at full depth</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="999999.9"/><Default>0</Default><DecimalPoint>1</DecimalPoint>
    <MBAddress>40121</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2StrikerHeight" persistent="true">
    <TagName>TANK2StrikerHeight</TagName><Description>Tank 2 striker height</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="99.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40123</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2NumTanksInParallel" persistent="true">
    <TagName>TANK2NumTanksInParallel</TagName><Description>Tank 2 tanks in parallel</Description><ValueType>UINT8</ValueType><Count>1</Count><Limits min="1" max="10"/><Default>1</Default>
    <MBAddress>40125</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2StickInchesDiff" persistent="true">
    <TagName>TANK2StickInchesDiff</TagName><Description>Tank 2 stick chart step</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="99.99"/><Default>1</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40126</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2StickVol" persistent="true">
    <TagName>TANK2StickVol</TagName><Description>Tank 2 stick chart volumes</Description><ValueType>FLOAT</ValueType><Count>4</Count><Limits min="0" max="999999.9"/><Default>0</Default><DecimalPoint>1</DecimalPoint>
    <MBAddress>40128</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2SpecificGravity" persistent="true">
    <TagName>TANK2SpecificGravity</TagName><Description>Tank 2 specific gravity</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="2"/><Default>1</Default><DecimalPoint>3</DecimalPoint>
    <MBAddress>40136</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolHighHighMode" persistent="true">
    <TagName>TANK2VolHighHighMode</TagName><Description>Tank 2 high-high alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40138</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolHighMode" persistent="true">
    <TagName>TANK2VolHighMode</TagName><Description>Tank 2 high alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40139</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolLowMode" persistent="true">
    <TagName>TANK2VolLowMode</TagName><Description>Tank 2 low alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40140</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolLowLowMode" persistent="true">
    <TagName>TANK2VolLowLowMode</TagName><Description>Tank 2 low-low alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40141</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2HighWaterAlarmMode" persistent="true">
    <TagName>TANK2HighWaterAlarmMode</TagName><Description>Tank 2 high water alarm mode</Description><ValueType>UINT8</ValueType><EnumType>teAlarmModes</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40142</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolHighHighSP" persistent="true">
    <TagName>TANK2VolHighHighSP</TagName><Description>Tank 2 high-high alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40143</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolHighSP" persistent="true">
    <TagName>TANK2VolHighSP</TagName><Description>Tank 2 high alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40145</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolLowSP" persistent="true">
    <TagName>TANK2VolLowSP</TagName><Description>Tank 2 low alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40147</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2VolLowLowSP" persistent="true">
    <TagName>TANK2VolLowLowSP</TagName><Description>Tank 2 low-low alarm volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40149</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2HighWaterAlarmSP" persistent="true">
    <TagName>TANK2HighWaterAlarmSP</TagName><Description>Tank 2 high water alarm level</Description><ValueType>FLOAT</ValueType><Count>1</Count><Limits min="0" max="99.99"/><Default>2</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40151</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2DeliveryStartVol" persistent="true">
    <TagName>TANK2DeliveryStartVol</TagName><Description>Tank 2 delivery start volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>100</Default>
    <MBAddress>40153</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2DeliveryStopSec" persistent="true">
    <TagName>TANK2DeliveryStopSec</TagName><Description>Tank 2 delivery stop time (s)</Description><ValueType>UINT16</ValueType><Count>1</Count><Limits min="0" max="3600"/><Default>300</Default>
    <MBAddress>40155</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="dpD4B_TANK2TrackDelCon" persistent="true">
    <TagName>TANK2TrackDelCon</TagName><Description>Tank 2 delivery tracking</Description><ValueType>Bit</ValueType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>5</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2TheftAlmEnable" persistent="true">
    <TagName>TANK2TheftAlmEnable</TagName><Description>Tank 2 theft alarm</Description><ValueType>UINT8</ValueType><EnumType>teSwitchStates</EnumType><Count>1</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40156</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2TheftVolSP" persistent="true">
    <TagName>TANK2TheftVolSP</TagName><Description>Tank 2 theft volume</Description><ValueType>UINT32</ValueType><Count>1</Count><Limits min="0" max="999999"/><Default>0</Default>
    <MBAddress>40157</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK2TheftRateSP" persistent="true">
    <TagName>TANK2TheftRateSP</TagName><Description>Tank 2 theft rate</Description><ValueType>UINT16</ValueType><Count>1</Count><Limits min="0" max="9999"/><Default>0</Default>
    <MBAddress>40159</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_AINChTankSel" persistent="true">
    <TagName>AINChTankSel</TagName><Description>Analog input tank</Description><ValueType>UINT8</ValueType><EnumType>teTankSelects</EnumType><Count>6</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40160</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKAinFunc" persistent="true">
    <TagName>TANKAinFunc</TagName><Description>Analog input function</Description><ValueType>UINT8</ValueType><EnumType>teAinFuncs</EnumType><Count>6</Count><Limits min="0" max="14"/><Default>0</Default>
    <MBAddress>40166</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_AINSensorOptions" persistent="true">
    <TagName>AINSensorOptions</TagName><Description>Analog input priority</Description><ValueType>UINT8</ValueType><EnumType>teSensorOptions</EnumType><Count>6</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40172</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_INPUTZeroDepth" persistent="true">
    <TagName>INPUTZeroDepth</TagName><Description>Analog input zero depth</Description><ValueType>FLOAT</ValueType><Count>6</Count><Limits min="0" max="99.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40178</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_INPUTAt20ma" persistent="true">
    <TagName>INPUTAt20ma</TagName><Description>Analog input value at 20 mA</Description><ValueType>FLOAT</ValueType><Count>6</Count><Limits min="0" max="999.99"/><Default>100</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40190</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_INPUTAt4ma" persistent="true">
    <TagName>INPUTAt4ma</TagName><Description>Analog input value at 4 mA</Description><ValueType>FLOAT</ValueType><Count>6</Count><Limits min="0" max="999.99"/><Default>0</Default><DecimalPoint>2</DecimalPoint>
    <MBAddress>40202</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_DINChTankSel" persistent="true">
    <TagName>DINChTankSel</TagName><Description>Digital input tank</Description><ValueType>UINT8</ValueType><EnumType>teTankSelects</EnumType><Count>6</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40214</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKDinFunc" persistent="true">
    <TagName>TANKDinFunc</TagName><Description>Digital input function</Description><ValueType>UINT8</ValueType><EnumType>teDinFuncs</EnumType><Count>6</Count><Limits min="0" max="4"/><Default>0</Default>
    <MBAddress>40220</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_DINSensorOptions" persistent="true">
    <TagName>DINSensorOptions</TagName><Description>Digital input priority</Description><ValueType>UINT8</ValueType><EnumType>teSensorOptions</EnumType><Count>6</Count><Limits min="0" max="1"/><Default>0</Default>
    <MBAddress>40226</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANKROUTFunc" persistent="true">
    <TagName>TANKROUTFunc</TagName><Description>Relay output function</Description><ValueType>UINT8</ValueType><EnumType>teRelayFuncs</EnumType><Count>6</Count><Limits min="0" max="4"/><Default>0</Default>
    <MBAddress>40232</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK_AOUT_1_Func" persistent="true">
    <TagName>TANK_AOUT_1_Func</TagName><Description>Analog output 1 function</Description><ValueType>UINT8</ValueType><EnumType>teAoutFuncs</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40238</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
  <AgamaItem id="apD4B_TANK_AOUT_2_Func" persistent="true">
    <TagName>TANK_AOUT_2_Func</TagName><Description>Analog output 2 function</Description><ValueType>UINT8</ValueType><EnumType>teAoutFuncs</EnumType><Count>1</Count><Limits min="0" max="2"/><Default>0</Default>
    <MBAddress>40239</MBAddress><SecurityLevel>0</SecurityLevel><FirmwareRuleFunc>RuleNone</FirmwareRuleFunc><FirmwareWriteHookFunc>HookNone</FirmwareWriteHookFunc><SecurityFlags ROPC="false" ROModbus="false"/>
  </AgamaItem>
</Definitions>
