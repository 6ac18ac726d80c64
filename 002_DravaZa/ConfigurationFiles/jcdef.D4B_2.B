<?xml version="1.0" encoding="utf-8"?>
<Definitions>
  <ReleaseName>D4B.2</ReleaseName>
  <Groups>
    <Group name="System">
      <Group name="General">
        <EditInfo item="apD4B_NumberOfTanks"/>
        <EditInfo item="apD4B_BacklightTimeoutSec"/>
        <EditInfo item="apD4B_SerialNumber"/>
        <EditInfo item="spD4B_LocationName"/>
      </Group>
      <Group name="Communication">
        <EditInfo item="dpCOM1_StopBits"/>
      </Group>
      <Group name="Printer">
        <EditInfo item="apD4B_TANKMidnightPrint"/>
        <EditInfo item="apD4B_TANKPrintDelivery"/>
        <EditInfo item="apD4B_TANKPrintAlarm"/>
        <EditInfo item="apD4B_TANKPrintSunday"/>
        <EditInfo item="dpD4B_PrinterOption"/>
      </Group>
    </Group>
    <Group name="Tanks">
      <Group name="Tank Settings">
        <EditInfo item="dpD4B_TANKUnits"/>
        <EditInfo item="apD4B_TANKAlarmDelaySec"/>
        <EditInfo item="apD4B_OvrfillAutoALMSILSec"/>
      </Group>
      <Group name="Tank 1">
        <EditInfo item="apD4B_TANK1Type"/>
        <EditInfo item="spD4B_TANK1AliasString"/>
        <EditInfo item="apD4B_TANK1Diameter"/>
        <EditInfo item="apD4B_TANK1OverallLength"/>
        <EditInfo item="apD4B_TANK1StraightLength"/>
        <EditInfo item="apD4B_TANK1ObroundWidth"/>
        <EditInfo item="apD4B_TANK1ObroundHeight"/>
        <EditInfo item="apD4B_TANK1FullDepth"/>
        <EditInfo item="apD4B_TANK1VolumeAtFullDepth"/>
        <EditInfo item="apD4B_TANK1StrikerHeight"/>
        <EditInfo item="apD4B_TANK1NumTanksInParallel"/>
        <EditInfo item="apD4B_TANK1StickInchesDiff"/>
        <EditInfo item="apD4B_TANK1StickVol"/>
        <EditInfo item="apD4B_TANK1VolHighHighMode"/>
        <EditInfo item="apD4B_TANK1VolHighMode"/>
        <EditInfo item="apD4B_TANK1VolLowMode"/>
        <EditInfo item="apD4B_TANK1VolLowLowMode"/>
        <EditInfo item="apD4B_TANK1HighWaterAlarmMode"/>
        <EditInfo item="apD4B_TANK1VolHighHighSP"/>
        <EditInfo item="apD4B_TANK1VolHighSP"/>
        <EditInfo item="apD4B_TANK1VolLowSP"/>
        <EditInfo item="apD4B_TANK1VolLowLowSP"/>
        <EditInfo item="apD4B_TANK1HighWaterAlarmSP"/>
        <EditInfo item="apD4B_TANK1DeliveryStartVol"/>
        <EditInfo item="apD4B_TANK1DeliveryStopSec"/>
        <EditInfo item="dpD4B_TANK1TrackDelCon"/>
        <EditInfo item="apD4B_TANK1TheftAlmEnable"/>
        <EditInfo item="apD4B_TANK1TheftVolSP"/>
        <EditInfo item="apD4B_TANK1TheftRateSP"/>
      </Group>
      <Group name="Tank 2">
        <EditInfo item="apD4B_TANK2Type"/>
        <EditInfo item="spD4B_TANK2AliasString"/>
        <EditInfo item="apD4B_TANK2Diameter"/>
        <EditInfo item="apD4B_TANK2OverallLength"/>
        <EditInfo item="apD4B_TANK2StraightLength"/>
        <EditInfo item="apD4B_TANK2ObroundWidth"/>
        <EditInfo item="apD4B_TANK2ObroundHeight"/>
        <EditInfo item="apD4B_TANK2FullDepth"/>
        <EditInfo item="apD4B_TANK2VolumeAtFullDepth"/>
        <EditInfo item="apD4B_TANK2StrikerHeight"/>
        <EditInfo item="apD4B_TANK2NumTanksInParallel"/>
        <EditInfo item="apD4B_TANK2StickInchesDiff"/>
        <EditInfo item="apD4B_TANK2StickVol"/>
        <EditInfo item="apD4B_TANK2SpecificGravity"/>
        <EditInfo item="apD4B_TANK2VolHighHighMode"/>
        <EditInfo item="apD4B_TANK2VolHighMode"/>
        <EditInfo item="apD4B_TANK2VolLowMode"/>
        <EditInfo item="apD4B_TANK2VolLowLowMode"/>
        <EditInfo item="apD4B_TANK2HighWaterAlarmMode"/>
        <EditInfo item="apD4B_TANK2VolHighHighSP"/>
        <EditInfo item="apD4B_TANK2VolHighSP"/>
        <EditInfo item="apD4B_TANK2VolLowSP"/>
        <EditInfo item="apD4B_TANK2VolLowLowSP"/>
        <EditInfo item="apD4B_TANK2HighWaterAlarmSP"/>
        <EditInfo item="apD4B_TANK2DeliveryStartVol"/>
        <EditInfo item="apD4B_TANK2DeliveryStopSec"/>
        <EditInfo item="dpD4B_TANK2TrackDelCon"/>
        <EditInfo item="apD4B_TANK2TheftAlmEnable"/>
        <EditInfo item="apD4B_TANK2TheftVolSP"/>
        <EditInfo item="apD4B_TANK2TheftRateSP"/>
      </Group>
    </Group>
    <Group name="Inputs">
      <Group name="Channel 1" index="0">
        <EditInfo item="apD4B_AINChTankSel"/>
        <EditInfo item="apD4B_TANKAinFunc"/>
        <EditInfo item="apD4B_AINSensorOptions"/>
        <EditInfo item="apD4B_INPUTZeroDepth"/>
        <EditInfo item="apD4B_INPUTAt20ma"/>
        <EditInfo item="apD4B_INPUTAt4ma"/>
      </Group>
      <Group name="Channel 2" index="1">
        <EditInfo item="apD4B_AINChTankSel"/>
        <EditInfo item="apD4B_TANKAinFunc"/>
        <EditInfo item="apD4B_AINSensorOptions"/>
        <EditInfo item="apD4B_INPUTZeroDepth"/>
        <EditInfo item="apD4B_INPUTAt20ma"/>
        <EditInfo item="apD4B_INPUTAt4ma"/>
      </Group>
      <Group name="Channel 3" index="2">
        <EditInfo item="apD4B_AINChTankSel"/>
        <EditInfo item="apD4B_TANKAinFunc"/>
        <EditInfo item="apD4B_AINSensorOptions"/>
        <EditInfo item="apD4B_INPUTZeroDepth"/>
        <EditInfo item="apD4B_INPUTAt20ma"/>
        <EditInfo item="apD4B_INPUTAt4ma"/>
      </Group>
      <Group name="Channel 4" index="3">
        <EditInfo item="apD4B_AINChTankSel"/>
        <EditInfo item="apD4B_TANKAinFunc"/>
        <EditInfo item="apD4B_AINSensorOptions"/>
        <EditInfo item="apD4B_INPUTZeroDepth"/>
        <EditInfo item="apD4B_INPUTAt20ma"/>
        <EditInfo item="apD4B_INPUTAt4ma"/>
      </Group>
      <Group name="Channel 5" index="4">
        <EditInfo item="apD4B_AINChTankSel"/>
        <EditInfo item="apD4B_TANKAinFunc"/>
        <EditInfo item="apD4B_AINSensorOptions"/>
        <EditInfo item="apD4B_INPUTZeroDepth"/>
        <EditInfo item="apD4B_INPUTAt20ma"/>
        <EditInfo item="apD4B_INPUTAt4ma"/>
      </Group>
      <Group name="Channel 6" index="5">
        <EditInfo item="apD4B_AINChTankSel"/>
        <EditInfo item="apD4B_TANKAinFunc"/>
        <EditInfo item="apD4B_AINSensorOptions"/>
        <EditInfo item="apD4B_INPUTZeroDepth"/>
        <EditInfo item="apD4B_INPUTAt20ma"/>
        <EditInfo item="apD4B_INPUTAt4ma"/>
      </Group>
      <Group name="Digital Inputs">
        <EditInfo item="apD4B_DINChTankSel"/>
        <EditInfo item="apD4B_TANKDinFunc"/>
        <EditInfo item="apD4B_DINSensorOptions"/>
      </Group>
    </Group>
    <Group name="Outputs">
      <Group name="Relay Outputs">
        <EditInfo item="apD4B_TANKROUTFunc"/>
      </Group>
      <Group name="Analog Outputs">
        <EditInfo item="apD4B_TANK_AOUT_1_Func"/>
        <EditInfo item="apD4B_TANK_AOUT_2_Func"/>
      </Group>
    </Group>
  </Groups>
</Definitions>
